/*
 * Parses a request string into a command header and a JSON payload. For the CALC command at
 * version 1.0.0, it feeds the payload's numbers into a COM calculation object, runs the
 * calculation and returns all of the object's fields as JSON. Process validates the header and
 * dispatches, and Calc.V_1_0_0 does the COM round trip on the segments that Process split off.
 * Malformed requests come back as strings starting with "#ERROR:" rather than as exceptions, so
 * the caller sends them like any other reply. Exceptions from JSON parsing or from the COM object
 * are not caught here and reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Ekocoil_Coils_ActiveX_DLL;

namespace CYBERA.EXE
{
    /// <summary>
    /// Interface holds no state of its own; the only state is the static COM object in Calc.
    /// </summary>
    public static class Interface
    {
        public static string Process(string input)
        {
            // StringSplitOptions.None keeps empty segments, so "CALC|1.0.0@@@" yields an empty
            // second segment, which V_1_0_0 rejects.
            string[] commands = input.Split(new string[] { "@@@" }, StringSplitOptions.None);
            if (commands.Length < 1)
            {
                return "#ERROR:NO COMMANDS!";
            }
            string[] mainCommand = commands[0].Split('|');
            if (mainCommand.Length < 1)
            {
                return "#ERROR:NO MAIN COMMAND!";
            }
            // Command and version matching is exact and case-sensitive, so "calc" or "CALC|1.0"
            // gets an error string back.
            if (mainCommand[0] == "CALC")
            {
                // A bare "CALC" header splits into a single element, so the version must be
                // checked for presence before it is indexed.
                if (mainCommand.Length < 2)
                {
                    return "#ERROR:NO MAIN COMMAND PARAMETER!";
                }
                if (mainCommand[1] == "1.0.0")
                {
                    return Calc.V_1_0_0(commands);
                }
                else
                {
                    return $"#ERROR:MAIN COMMAND PARAMETER '{mainCommand[0]}' UNKNOWN VERSION!";
                }
            }
            else
            {
                // Any header other than CALC lands here, including the empty header produced when
                // the input starts with "@@@".
                return "#ERROR:UNKNOWN COMMAND!";
            }
        }

        /// <summary>
        /// Keeps the COM object in one static field, so all calls share that slot; V_1_0_0 replaces
        /// the object at the start of each call.
        /// </summary>
        public static class Calc
        {
            /// <summary>
            /// Created once during type initialization. The COM class is resolved from its CLSID,
            /// with the interop type as fallback when that lookup returns null. If creation throws,
            /// the first use of Calc fails with a TypeInitializationException.
            /// </summary>
            [XmlIgnore]
            static Ekocoil_Coils Dll = (Ekocoil_Coils)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("6B5D7756-AC80-4F70-A29C-A351AD9AF94A")) ?? typeof(Ekocoil_Coils));
            /// <summary>
            /// Reads only index 1 of the segments from Process, as a JSON object that maps property
            /// names to numbers. A missing or empty payload is reported as an error before any COM
            /// work is done.
            /// </summary>
            public static string V_1_0_0(string[] input)
            {
                if (input.Length < 2 || input[1] == "")
                {
                    return "#ERROR:NO INPUT DATA!";
                }
                // Each call gets a fresh instance. Keys absent from the payload are skipped below,
                // so a reused object would keep values that an earlier request had set.
                Dll = (Ekocoil_Coils)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("6B5D7756-AC80-4F70-A29C-A351AD9AF94A")) ?? typeof(Ekocoil_Coils));
                // Values are parsed as float, so a value JsonConvert cannot turn into a float
                // makes it throw. Lookups below use the dictionary's default case-sensitive
                // comparer, so names such as "dPK1" and "MaxNEPAH1" must be sent with exactly this
                // casing.
                Dictionary<string, float> Dict = JsonConvert.DeserializeObject<Dictionary<string, float>>(input[1]);
                // Each block copies one key onto the matching COM property only when the key is
                // present. Unknown keys are ignored, and absent ones keep whatever value the new
                // object starts with.
                if(Dict.ContainsKey("ALIJAAHTYMINEN1"))
                {
                    Dll.ALIJAAHTYMINEN1 = Dict["ALIJAAHTYMINEN1"];
                }
                if(Dict.ContainsKey("dPK1"))
                {
                    Dll.dPK1 = Dict["dPK1"];
                }
                if(Dict.ContainsKey("HOYLA1"))
                {
                    Dll.HOYLA1 = Dict["HOYLA1"];
                }
                if(Dict.ContainsKey("HYOTYSUHDE"))
                {
                    Dll.HYOTYSUHDE = Dict["HYOTYSUHDE"];
                }
                if(Dict.ContainsKey("ILNOP1"))
                {
                    Dll.ILNOP1 = Dict["ILNOP1"];
                }
                if(Dict.ContainsKey("ILNOP2"))
                {
                    Dll.ILNOP2 = Dict["ILNOP2"];
                }
                if(Dict.ContainsKey("ILPAH1"))
                {
                    Dll.ILPAH1 = Dict["ILPAH1"];
                }
                if(Dict.ContainsKey("ILPAH2"))
                {
                    Dll.ILPAH2 = Dict["ILPAH2"];
                }
                if(Dict.ContainsKey("ILTVIR1"))
                {
                    Dll.ILTVIR1 = Dict["ILTVIR1"];
                }
                if(Dict.ContainsKey("ILTVIR2"))
                {
                    Dll.ILTVIR2 = Dict["ILTVIR2"];
                }
                if(Dict.ContainsKey("KATISYYS1"))
                {
                    // The value is cast to short, which truncates toward zero: 2.9 becomes 2 and
                    // -1.7 becomes -1. LTORYHMANRO, PINNOITUS1, PUTYH_TYYPPI1, siirtoaine and
                    // TOIMINTA are cast the same way.
                    Dll.KATISYYS1 = (short)Dict["KATISYYS1"];
                }
                if(Dict.ContainsKey("KIERROT1"))
                {
                    Dll.KIERROT1 = Dict["KIERROT1"];
                }
                if(Dict.ContainsKey("KIERROT2"))
                {
                    Dll.KIERROT2 = Dict["KIERROT2"];
                }
                if(Dict.ContainsKey("LAHIJ1"))
                {
                    Dll.LAHIJ1 = Dict["LAHIJ1"];
                }
                if(Dict.ContainsKey("LAHIJ2"))
                {
                    Dll.LAHIJ2 = Dict["LAHIJ2"];
                }
                if(Dict.ContainsKey("LAHIK1"))
                {
                    Dll.LAHIK1 = Dict["LAHIK1"];
                }
                if(Dict.ContainsKey("LAHIK2"))
                {
                    Dll.LAHIK2 = Dict["LAHIK2"];
                }
                if(Dict.ContainsKey("LAHIT1"))
                {
                    Dll.LAHIT1 = Dict["LAHIT1"];
                }
                if(Dict.ContainsKey("LAHIT2"))
                {
                    Dll.LAHIT2 = Dict["LAHIT2"];
                }
                if(Dict.ContainsKey("LAHNT1"))
                {
                    Dll.LAHNT1 = Dict["LAHNT1"];
                }
                if(Dict.ContainsKey("LAHNT2"))
                {
                    Dll.LAHNT2 = Dict["LAHNT2"];
                }
                if(Dict.ContainsKey("LAJA1"))
                {
                    Dll.LAJA1 = Dict["LAJA1"];
                }
                if(Dict.ContainsKey("LAJA2"))
                {
                    Dll.LAJA2 = Dict["LAJA2"];
                }
                if(Dict.ContainsKey("LAMELLITYYPPI1"))
                {
                    Dll.LAMELLITYYPPI1 = Dict["LAMELLITYYPPI1"];
                }
                if(Dict.ContainsKey("LAMELLITYYPPI2"))
                {
                    Dll.LAMELLITYYPPI2 = Dict["LAMELLITYYPPI2"];
                }
                if(Dict.ContainsKey("LAULA1"))
                {
                    Dll.LAULA1 = Dict["LAULA1"];
                }
                if(Dict.ContainsKey("LIUPI"))
                {
                    Dll.LIUPI = Dict["LIUPI"];
                }
                if(Dict.ContainsKey("LTORYHMANRO"))
                {
                    // Truncated like KATISYYS1, so 12.5 is set as 12.
                    Dll.LTORYHMANRO = (short)Dict["LTORYHMANRO"];
                }
                if(Dict.ContainsKey("MaxNEPAH1"))
                {
                    Dll.MaxNEPAH1 = Dict["MaxNEPAH1"];
                }
                if(Dict.ContainsKey("MaxNEPAH2"))
                {
                    Dll.MaxNEPAH2 = Dict["MaxNEPAH2"];
                }
                if(Dict.ContainsKey("NEMVIR1"))
                {
                    Dll.NEMVIR1 = Dict["NEMVIR1"];
                }
                if(Dict.ContainsKey("NENOP1"))
                {
                    Dll.NENOP1 = Dict["NENOP1"];
                }
                if(Dict.ContainsKey("NENOP2"))
                {
                    Dll.NENOP2 = Dict["NENOP2"];
                }
                if(Dict.ContainsKey("NEPAH1"))
                {
                    Dll.NEPAH1 = Dict["NEPAH1"];
                }
                if(Dict.ContainsKey("NEPAH2"))
                {
                    Dll.NEPAH2 = Dict["NEPAH2"];
                }
                if(Dict.ContainsKey("NESTETILAVUUS1"))
                {
                    Dll.NESTETILAVUUS1 = Dict["NESTETILAVUUS1"];
                }
                if(Dict.ContainsKey("NESTETILAVUUS2"))
                {
                    Dll.NESTETILAVUUS2 = Dict["NESTETILAVUUS2"];
                }
                if(Dict.ContainsKey("NETVIR1"))
                {
                    Dll.NETVIR1 = Dict["NETVIR1"];
                }
                if(Dict.ContainsKey("NETVIR2"))
                {
                    Dll.NETVIR2 = Dict["NETVIR2"];
                }
                if(Dict.ContainsKey("OTKO1"))
                {
                    Dll.OTKO1 = Dict["OTKO1"];
                }
                if(Dict.ContainsKey("OTKO2"))
                {
                    Dll.OTKO2 = Dict["OTKO2"];
                }
                if(Dict.ContainsKey("OTPI1"))
                {
                    Dll.OTPI1 = Dict["OTPI1"];
                }
                if(Dict.ContainsKey("OTPI2"))
                {
                    Dll.OTPI2 = Dict["OTPI2"];
                }
                if(Dict.ContainsKey("PAINO1"))
                {
                    Dll.PAINO1 = Dict["PAINO1"];
                }
                if(Dict.ContainsKey("PAINO2"))
                {
                    Dll.PAINO2 = Dict["PAINO2"];
                }
                if(Dict.ContainsKey("PINNOITUS1"))
                {
                    Dll.PINNOITUS1 = (short)Dict["PINNOITUS1"];
                }
                if(Dict.ContainsKey("PUTYH1"))
                {
                    Dll.PUTYH1 = Dict["PUTYH1"];
                }
                if(Dict.ContainsKey("PUTYH2"))
                {
                    Dll.PUTYH2 = Dict["PUTYH2"];
                }
                if(Dict.ContainsKey("PUTYH_TYYPPI1"))
                {
                    Dll.PUTYH_TYYPPI1 = (short)Dict["PUTYH_TYYPPI1"];
                }
                if(Dict.ContainsKey("RIVISYYS1"))
                {
                    Dll.RIVISYYS1 = Dict["RIVISYYS1"];
                }
                if(Dict.ContainsKey("RIVISYYS2"))
                {
                    Dll.RIVISYYS2 = Dict["RIVISYYS2"];
                }
                // This key is lowercase, unlike most others, so a payload sending "SIIRTOAINE"
                // leaves it unset.
                if(Dict.ContainsKey("siirtoaine"))
                {
                    Dll.siirtoaine = (short)Dict["siirtoaine"];
                }
                if(Dict.ContainsKey("TEHO1"))
                {
                    Dll.TEHO1 = Dict["TEHO1"];
                }
                if(Dict.ContainsKey("TEHO2"))
                {
                    Dll.TEHO2 = Dict["TEHO2"];
                }
                if(Dict.ContainsKey("TKAASU1"))
                {
                    Dll.TKAASU1 = Dict["TKAASU1"];
                }
                if(Dict.ContainsKey("TLAUHDE1"))
                {
                    Dll.TLAUHDE1 = Dict["TLAUHDE1"];
                }
                if(Dict.ContainsKey("TOIMINTA"))
                {
                    Dll.TOIMINTA = (short)Dict["TOIMINTA"];
                }
                if(Dict.ContainsKey("TULIJ1"))
                {
                    Dll.TULIJ1 = Dict["TULIJ1"];
                }
                if(Dict.ContainsKey("TULIJ2"))
                {
                    Dll.TULIJ2 = Dict["TULIJ2"];
                }
                if(Dict.ContainsKey("TULIK1"))
                {
                    Dll.TULIK1 = Dict["TULIK1"];
                }
                if(Dict.ContainsKey("TULIK2"))
                {
                    Dll.TULIK2 = Dict["TULIK2"];
                }
                if(Dict.ContainsKey("TULISTUS1"))
                {
                    Dll.TULISTUS1 = Dict["TULISTUS1"];
                }
                if(Dict.ContainsKey("TULIT1"))
                {
                    Dll.TULIT1 = Dict["TULIT1"];
                }
                if(Dict.ContainsKey("TULIT2"))
                {
                    Dll.TULIT2 = Dict["TULIT2"];
                }
                if(Dict.ContainsKey("TULNT1"))
                {
                    Dll.TULNT1 = Dict["TULNT1"];
                }
                if(Dict.ContainsKey("TULNT2"))
                {
                    Dll.TULNT2 = Dict["TULNT2"];
                }
                if(Dict.ContainsKey("Versionumero"))
                {
                    Dll.Versionumero = Dict["Versionumero"];
                }
                if(Dict.ContainsKey("VIRHEKOODI"))
                {
                    Dll.VIRHEKOODI = Dict["VIRHEKOODI"];
                }
                // Runs the calculation on the properties set above. The reply is built by reading
                // those same properties back afterwards, so every assignment must come before this
                // call and every read after it.
                Dll.Laske_Lamellipatterit();
                // The input dictionary is reused for the reply. Clearing it first is required
                // because Add throws ArgumentException on a key that already exists.
                Dict.Clear();
                // The reply always lists the same fixed set of properties, including ones the
                // request did not send, so a client gets every field whatever it supplied.
                Dict.Add("ALIJAAHTYMINEN1",Dll.ALIJAAHTYMINEN1);
                Dict.Add("dPK1",Dll.dPK1);
                Dict.Add("HOYLA1",Dll.HOYLA1);
                Dict.Add("HYOTYSUHDE",Dll.HYOTYSUHDE);
                Dict.Add("ILNOP1",Dll.ILNOP1);
                Dict.Add("ILNOP2",Dll.ILNOP2);
                Dict.Add("ILPAH1",Dll.ILPAH1);
                Dict.Add("ILPAH2",Dll.ILPAH2);
                Dict.Add("ILTVIR1",Dll.ILTVIR1);
                Dict.Add("ILTVIR2",Dll.ILTVIR2);
                Dict.Add("KATISYYS1",Dll.KATISYYS1);
                Dict.Add("KIERROT1",Dll.KIERROT1);
                Dict.Add("KIERROT2",Dll.KIERROT2);
                Dict.Add("LAHIJ1",Dll.LAHIJ1);
                Dict.Add("LAHIJ2",Dll.LAHIJ2);
                Dict.Add("LAHIK1",Dll.LAHIK1);
                Dict.Add("LAHIK2",Dll.LAHIK2);
                Dict.Add("LAHIT1",Dll.LAHIT1);
                Dict.Add("LAHIT2",Dll.LAHIT2);
                Dict.Add("LAHNT1",Dll.LAHNT1);
                Dict.Add("LAHNT2",Dll.LAHNT2);
                Dict.Add("LAJA1",Dll.LAJA1);
                Dict.Add("LAJA2",Dll.LAJA2);
                Dict.Add("LAMELLITYYPPI1",Dll.LAMELLITYYPPI1);
                Dict.Add("LAMELLITYYPPI2",Dll.LAMELLITYYPPI2);
                Dict.Add("LAULA1",Dll.LAULA1);
                Dict.Add("LIUPI",Dll.LIUPI);
                Dict.Add("LTORYHMANRO",Dll.LTORYHMANRO);
                Dict.Add("MaxNEPAH1",Dll.MaxNEPAH1);
                Dict.Add("MaxNEPAH2",Dll.MaxNEPAH2);
                Dict.Add("NEMVIR1",Dll.NEMVIR1);
                Dict.Add("NENOP1",Dll.NENOP1);
                Dict.Add("NENOP2",Dll.NENOP2);
                Dict.Add("NEPAH1",Dll.NEPAH1);
                Dict.Add("NEPAH2",Dll.NEPAH2);
                Dict.Add("NESTETILAVUUS1",Dll.NESTETILAVUUS1);
                Dict.Add("NESTETILAVUUS2",Dll.NESTETILAVUUS2);
                Dict.Add("NETVIR1",Dll.NETVIR1);
                Dict.Add("NETVIR2",Dll.NETVIR2);
                Dict.Add("OTKO1",Dll.OTKO1);
                Dict.Add("OTKO2",Dll.OTKO2);
                Dict.Add("OTPI1",Dll.OTPI1);
                Dict.Add("OTPI2",Dll.OTPI2);
                Dict.Add("PAINO1",Dll.PAINO1);
                Dict.Add("PAINO2",Dll.PAINO2);
                Dict.Add("PINNOITUS1",Dll.PINNOITUS1);
                Dict.Add("PUTYH1",Dll.PUTYH1);
                Dict.Add("PUTYH2",Dll.PUTYH2);
                Dict.Add("PUTYH_TYYPPI1",Dll.PUTYH_TYYPPI1);
                Dict.Add("RIVISYYS1",Dll.RIVISYYS1);
                Dict.Add("RIVISYYS2",Dll.RIVISYYS2);
                Dict.Add("siirtoaine",Dll.siirtoaine);
                Dict.Add("TEHO1",Dll.TEHO1);
                Dict.Add("TEHO2",Dll.TEHO2);
                Dict.Add("TKAASU1",Dll.TKAASU1);
                Dict.Add("TLAUHDE1",Dll.TLAUHDE1);
                Dict.Add("TOIMINTA",Dll.TOIMINTA);
                Dict.Add("TULIJ1",Dll.TULIJ1);
                Dict.Add("TULIJ2",Dll.TULIJ2);
                Dict.Add("TULIK1",Dll.TULIK1);
                Dict.Add("TULIK2",Dll.TULIK2);
                Dict.Add("TULISTUS1",Dll.TULISTUS1);
                Dict.Add("TULIT1",Dll.TULIT1);
                Dict.Add("TULIT2",Dll.TULIT2);
                Dict.Add("TULNT1",Dll.TULNT1);
                Dict.Add("TULNT2",Dll.TULNT2);
                Dict.Add("Versionumero",Dll.Versionumero);
                // Versionumero and VIRHEKOODI are read back like the other fields, so whatever the
                // calculation leaves in them reaches the client.
                Dict.Add("VIRHEKOODI",Dll.VIRHEKOODI);
                // Formatting.None emits compact JSON with no indentation. Program then
                // Base64-encodes this string before writing it as one output line.
                return JsonConvert.SerializeObject(Dict, Formatting.None);
            }
        }
    }
}
