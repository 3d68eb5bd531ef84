/*
 * Takes an optional inlet temperature from the command line and derives a wheel result from it. It
 * copies some wheel fields into an output record and writes all four objects as one indented JSON
 * document.
 */
using System;
using Evraria.Entities;
using Newtonsoft.Json;

namespace EntitiesExample
{
    public static class Program
    {
        // Fills a few Evraria.Entities types as a calculation caller would and prints them as JSON.
        public static void Main(string[] args)
        {
            // Invariant culture parses "-12.5" the same under every locale. With no argument -10.0
            // is used, and a malformed argument throws FormatException.
            double supplyTemperatureIn = args.Length > 0 ? double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : -10.0;

            var price = new PriceIndataType
            {
                exchangerType = "Counterflow",
                TotalBreddTP = 1200,
                TotalBypassTP = 300,
                DiscountTP = 0.1,
                CurrencyFactorTP = 1.0
            };
            // The outlet temperature moves the inlet 0.78 of the way to 22.0, matching EffTP: for
            // -10.0 it is -10 + 0.78 × 32 = 14.96.
            var wheel = new WheelOutdataType
            {
                EffTP = 0.78,
                Temp_Coldout_TP = supplyTemperatureIn + 0.78 * (22.0 - supplyTemperatureIn),
                Pressure_Drop_coldTP = 120,
                Pressure_Drop_HotTP = 125,
                Weight = 180
            };
            // EtW turns the 0.78 effectiveness into the percentage 78; the other three fields copy
            // wheel values unchanged.
            var output = new OutDataProperties
            {
                Toc = wheel.Temp_Coldout_TP,
                EtW = wheel.EffTP * 100,
                dPoc = wheel.Pressure_Drop_coldTP,
                Weight = wheel.Weight
            };
            var model = new ModelProperties { UnitKey = "PX-1200", Depth = 400, Turbulator = 'N' };

            // The anonymous object makes price, wheel, output and model the top-level JSON keys.
            Console.WriteLine(JsonConvert.SerializeObject(new { price, wheel, output, model }, Formatting.Indented));
        }
    }
}
