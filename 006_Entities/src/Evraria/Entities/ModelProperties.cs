using System.Runtime.InteropServices;

namespace Evraria.Entities
{
    /// <summary>
    /// ComVisible(true) exposes this class and its public properties to COM clients. COM creation
    /// depends on the implicit public parameterless constructor, so keep one if any other
    /// constructor is added.
    /// </summary>
    [ComVisible(true)]
    public class ModelProperties
    {
        public string UnitKey { get; set; }//單位關鍵字
        public int Depth { get; set; }//管深
        public int Sym { get; set; }//對稱性指數
        public double Cond { get; set; }//管材導熱系數
        public char Turbulator { get; set; }//插入物
        public double Beta7 { get; set; }//擴管率
        public double Length_mod { get; set; }//單管長度，又名L /m
        public double PrimaryLength { get; set; }//熱交換部分U型管長，m
        public double SecondaryLength { get; set; }//SecondaryLength*2 是換熱器壓降液內長度，m
        public double DFENA1 { get; set; }//DFENA1 是空氣偏流板寬度，
        public double DFENA2 { get; set; }//DFENA2 是去程管係數，
        public double FirstBearing { get; set; }//FirstBearing 是導流板係數，
        public double SecondBearing { get; set; }//SecondBearing 是空氣及板偏流及摩擦係數，
        public double Refla { get; set; }//  雷諾數，
        public double Devinis { get; set; }//攝氏度
        public double GavelWidth { get; set; }
        public double Bmax { get; set; }
        public double Bmin { get; set; }
        public double Plate_Weight { get; set; }//散熱片(肋)質量，/kg
        public double Frame_Weight { get; set; }//換熱器骨架質量 / kg
        public double Acoeff { get; set; }//PER KG COPPER DOLLARS
        public double Bcoeff { get; set; }// PER KG ALUMINUM DOLLARS
        public double Ccoeff { get; set; }// PER PIN FIN DOLLARS
        public double Dcoeff { get; set; }// PER BRONZE MOUNT DOLLARS
        public double Ecoeff { get; set; }//PER KG OF STEEL DOLLARS
        public double redeffsned { get; set; }
    }
}
