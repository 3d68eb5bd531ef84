// Stand-in for PluginLib.PlugInSelect, the fan maker's COM selection plug-in, which cannot be had here.
// SelectFans reads a JSON request: "AirFlow" (m3/h) and "Pressure" (static, Pa), both required, and "MaxResults" (default 5).
// It selects from the small table of fan curves below by the fan laws: the system parabola p = k*Q^2 through the duty point
// meets the fan's nominal-speed curve at (Q0, p0); the fan runs at n = n_nom * Q / Q0, which must stay within its speed range;
// the efficiency is that of (Q0, p0). Answer, one line of JSON, lowest shaft power first:
//   {"Fans":[{"Fan","Speed_rpm","AirFlow_m3h","Pressure_Pa","Efficiency","ShaftPower_kW"}...]}
// or {"Error":"..."} when the request can't be read or no fan fits.
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PluginLib
{
    public class PlugInSelect
    {
        private class FanCurve
        {
            public string Name;
            public double NominalSpeed, MinSpeed, MaxSpeed;
            public double[] Flow, Pressure, Efficiency;     // at nominal speed
        }

        private static readonly FanCurve[] Fans =
        {
            new FanCurve { Name = "TLX-250", NominalSpeed = 2800, MinSpeed = 600, MaxSpeed = 3400,
                Flow = new[] { 0.0, 500, 1000, 1500, 2000 }, Pressure = new[] { 650.0, 610, 500, 330, 100 }, Efficiency = new[] { 0.0, 0.48, 0.62, 0.56, 0.30 } },
            new FanCurve { Name = "TLX-355", NominalSpeed = 2000, MinSpeed = 400, MaxSpeed = 2600,
                Flow = new[] { 0.0, 1500, 3000, 4500, 6000 }, Pressure = new[] { 800.0, 760, 640, 430, 150 }, Efficiency = new[] { 0.0, 0.55, 0.70, 0.64, 0.35 } },
            new FanCurve { Name = "TLX-450", NominalSpeed = 1600, MinSpeed = 300, MaxSpeed = 2100,
                Flow = new[] { 0.0, 3000, 6000, 9000, 12000 }, Pressure = new[] { 900.0, 860, 730, 500, 180 }, Efficiency = new[] { 0.0, 0.58, 0.74, 0.68, 0.38 } },
            new FanCurve { Name = "TLX-560", NominalSpeed = 1200, MinSpeed = 250, MaxSpeed = 1600,
                Flow = new[] { 0.0, 5000, 10000, 15000, 20000 }, Pressure = new[] { 850.0, 820, 700, 480, 170 }, Efficiency = new[] { 0.0, 0.60, 0.77, 0.70, 0.40 } },
        };

        public void SelectFans(string input, out string selected)
        {
            double airFlow, pressure;
            int maxResults;
            try
            {
                JObject request = JObject.Parse(input);
                airFlow = (double)request["AirFlow"];
                pressure = (double)request["Pressure"];
                maxResults = request["MaxResults"] != null ? (int)request["MaxResults"] : 5;
            }
            catch (Exception ex) when (ex is JsonException || ex is ArgumentException || ex is FormatException || ex is InvalidCastException)
            {
                selected = JsonConvert.SerializeObject(new { Error = "Request can't be read: AirFlow and Pressure are required. " + ex.Message });
                return;
            }
            if (airFlow <= 0 || pressure <= 0)
            {
                selected = JsonConvert.SerializeObject(new { Error = "AirFlow and Pressure must be positive." });
                return;
            }

            var fits = Fans.Select(f => new { Fan = f, Point = Select(f, airFlow, pressure) }).Where(f => f.Point != null).OrderBy(f => f.Point[2]).Take(maxResults)
                .Select(f => new
                {
                    Fan = f.Fan.Name,
                    Speed_rpm = Math.Round(f.Point[0]),
                    AirFlow_m3h = airFlow,
                    Pressure_Pa = pressure,
                    Efficiency = Math.Round(f.Point[1], 3),
                    ShaftPower_kW = Math.Round(f.Point[2], 3)
                }).ToList();
            selected = fits.Count > 0
                ? JsonConvert.SerializeObject(new { Fans = fits })
                : JsonConvert.SerializeObject(new { Error = "No fan fits " + airFlow + " m3/h at " + pressure + " Pa." });
        }

        // Returns { speed, efficiency, shaft power kW } or null when the duty point is outside the fan's range.
        private static double[] Select(FanCurve fan, double airFlow, double pressure)
        {
            double k = pressure / (airFlow * airFlow);
            double low = 0, high = fan.Flow[fan.Flow.Length - 1];
            if (Interpolate(fan.Flow, fan.Pressure, high) - k * high * high > 0)
                return null;
            for (int i = 0; i < 60; i++)
            {
                double mid = (low + high) / 2;
                if (Interpolate(fan.Flow, fan.Pressure, mid) - k * mid * mid > 0) low = mid; else high = mid;
            }
            double speed = fan.NominalSpeed * airFlow / low;
            double efficiency = Interpolate(fan.Flow, fan.Efficiency, low);
            if (speed < fan.MinSpeed || speed > fan.MaxSpeed || efficiency <= 0)
                return null;
            return new[] { speed, efficiency, airFlow / 3600.0 * pressure / efficiency / 1000.0 };
        }

        private static double Interpolate(double[] x, double[] y, double at)
        {
            int i = 1;
            while (i < x.Length - 1 && at > x[i]) i++;
            return y[i - 1] + (y[i] - y[i - 1]) * (at - x[i - 1]) / (x[i] - x[i - 1]);
        }
    }
}
