using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Program.Tests
{
    public class ProgramTests
    {
        // The programs format with the fi-FI culture: decimal comma, and a minus sign that may be U+2212.
        private static double Number(JToken value) =>
            double.Parse(((string)value).Replace('\u2212', '-').Replace(',', '.'), CultureInfo.InvariantCulture);

        private static Dictionary<string, string> Strings(string json) => JsonConvert.DeserializeObject<Dictionary<string, string>>(json);

        /// <summary>
        /// TALNELIX speaks plain text. The others use base64.
        /// </summary>
        [Theory]
        [InlineData("001_ALVILOR", "ALVILOR", true)]
        [InlineData("002_TALNELIX", "TALNELIX", false)]
        [InlineData("003_NORTAZA", "NORTAZA", true)]
        [InlineData("004_DRAVERIO", "DRAVERIO", true)]
        [InlineData("005_CALRITIX", "CALRITIX", true)]
        [InlineData("007_BELVIZO", "BELVIZO", true)]
        public void WrongCommandsAreAnsweredWithErrors(string folder, string name, bool base64)
        {
            using var program = new ProgramRunner(folder, name, base64);
            Assert.Equal("#ERROR:NO INPUT DATA!", program.Send("CALC|1.0.0"));            // and the program goes on
            // With an empty payload only the word ERROR is fixed, in any case.
            Assert.Contains("ERROR", program.Send("CALC|1.0.0@@@"), StringComparison.OrdinalIgnoreCase);
            Assert.Equal("#ERROR:UNKNOWN COMMAND!", program.Send("SELECT|1.0.0@@@{}"));
            Assert.Equal("#ERROR:NO MAIN COMMAND PARAMETER!", program.Send("CALC@@@{}"));
            // Text may follow the fixed start of the message.
            Assert.StartsWith("#ERROR:MAIN COMMAND PARAMETER 'CALC' UNKNOWN VERSION!", program.Send("CALC|2.0.0@@@{}"));
        }

        [Fact]
        public void ProgramsEndCleanlyWhenTheirInputClosesOrStaysSilentForAMinute()
        {
            // TALNELIX is left out of the closed group but kept among the silent ones.
            var parts = new[] { "001_ALVILOR", "002_TALNELIX", "003_NORTAZA", "004_DRAVERIO", "005_CALRITIX", "007_BELVIZO" };
            var silent = parts.ToDictionary(p => p, p => new ProgramRunner(p, p.Substring(4)));
            var closed = parts.Where(p => p != "002_TALNELIX").Select(p => new ProgramRunner(p, p.Substring(4))).ToList();
            string ErrorLog(string part) => Path.Combine(silent[part].WorkingDirectory, part.Substring(4) + "_Error.txt");
            try
            {
                // Old logs are removed first, so any log found afterwards comes from this run.
                foreach (string part in parts) File.Delete(ErrorLog(part));
                closed.ForEach(p => p.CloseInput());
                Assert.All(closed, p => Assert.True(p.WaitForExit(10000)));
                // Inputs left open must end on their own after a minute of silence. 90 s leaves a
                // margin.
                Assert.All(silent.Values, p => Assert.True(p.WaitForExit(90000)));
                Assert.All(parts, part => Assert.False(File.Exists(ErrorLog(part))));     // no exception on the way out
            }
            finally
            {
                // Dispose kills every program that has not exited.
                silent.Values.Concat(closed).ToList().ForEach(p => p.Dispose());
            }
        }

        [Fact]
        public void AlvilorCalculatesTheCoil()
        {
            using var program = new ProgramRunner("001_ALVILOR", "ALVILOR");
            // Numbers come both as strings with a decimal comma and as plain numbers, and both
            // must be read.
            const string geometry = "\"3\":\"60\",\"4\":\"40\",\"5\":\"600\",\"6\":\"1000,0\",\"7\":3,\"8\":\"2,5\",\"9\":8";
            JObject small = JObject.Parse(program.Send("CALC|1.0.0@@@{\"0\":2,\"1\":\"3600\",\"2\":\"-10,0\"," + geometry + "}"));
            JObject large = JObject.Parse(program.Send("CALC|1.0.0@@@{\"0\":1,\"1\":\"7200\",\"2\":\"-10,0\"," + geometry + "}"));
            JObject noAir = JObject.Parse(program.Send("CALC|1.0.0@@@{\"0\":2,\"1\":0," + geometry + "}"));
            JObject nullAir = JObject.Parse(program.Send("CALC|1.0.0@@@{\"0\":2,\"1\":null," + geometry + "}"));

            Assert.Equal(0, (int)small["Status"]);
            Assert.Equal("12-3R-600x1000-2.5-8C", (string)small["CoilDesc"]);
            // Field "0" selects the tube size, 2 giving 12.45 and 1 giving 16.45.
            Assert.Equal(12.45, (double)small["TubeSize"]);
            Assert.Equal(16.45, (double)large["TubeSize"]);
            Assert.StartsWith("DN", (string)small["Connections"]);
            Assert.InRange((double)small["1"], -10.0, 50.0);                  // air leaves warmer, below the fluid
            Assert.True((double)large["0"] > (double)small["0"]);             // more air, more capacity
            Assert.True((double)large["1"] < (double)small["1"]);
            // Doubling the flow over the same face doubles the face velocity exactly.
            Assert.Equal(2 * (double)small["3"], (double)large["3"], 6);       // face velocity
            Assert.NotEqual(0, (int)noAir["Status"]);
            // Zero and null for the same field must give identical answers.
            Assert.Equal(noAir.ToString(), nullAir.ToString());            // a null value reads as none
        }

        [Fact]
        public void TalnelixSelectsFansForTheRequest()
        {
            using var program = new ProgramRunner("002_TALNELIX", "TALNELIX", base64: false);
            JArray small = (JArray)JObject.Parse(program.Send("CALC|1.0.0@@@{\"AirFlow\":3600,\"Pressure\":450}"))["Fans"];
            JArray large = (JArray)JObject.Parse(program.Send("CALC|1.0.0@@@{\"AirFlow\":9000,\"Pressure\":600}"))["Fans"];

            Assert.NotEmpty(small);
            Assert.All(small, fan => Assert.Equal(3600, (double)fan["AirFlow_m3h"]));
            // The fans come sorted by rising shaft power.
            Assert.Equal(small.Select(f => (double)f["ShaftPower_kW"]).OrderBy(p => p), small.Select(f => (double)f["ShaftPower_kW"]));
            Assert.True((double)large[0]["ShaftPower_kW"] > (double)small[0]["ShaftPower_kW"]);
            Assert.NotEqual((string)small[0]["Fan"], (string)large[0]["Fan"]);
            // A flow outside the range, or a missing flow, must give an Error field.
            Assert.NotNull(JObject.Parse(program.Send("CALC|1.0.0@@@{\"AirFlow\":500000,\"Pressure\":600}"))["Error"]);
            Assert.NotNull(JObject.Parse(program.Send("CALC|1.0.0@@@{\"Pressure\":600}"))["Error"]);
        }

        [Fact]
        public void NortazaCalculatesTheRotaryWheel()
        {
            using var program = new ProgramRunner("003_NORTAZA", "NORTAZA");
            // All values are sent as strings.
            const string air = "\"S_Temperature\":\"-10\",\"S_RelativeHumidity\":\"80\",\"S_Airflow\":\"5000\",\"E_Temperature\":\"22\",\"E_RelativeHumidity\":\"40\",\"E_Airflow\":\"5000\",\"WheelSurfaceType\":\"1\"";
            var small = Strings(program.Send("CALC|1.0.0@@@{" + air + ",\"WheelDiameter\":\"1200\"}"));
            var large = Strings(program.Send("CALC|1.0.0@@@{" + air + ",\"WheelDiameter\":\"1600\",\"PressureBeforeSupply_Pa\":\"-150\",\"PressureBeforeExtract_Pa\":\"100\"}"));
            // Without airflows the answer must be IsError 1 with code E001.
            var noAir = Strings(program.Send("CALC|1.0.0@@@{\"S_Temperature\":\"-10\",\"WheelDiameter\":\"1200\"}"));

            Assert.Equal("0", small["IsError"]);
            Assert.InRange(Number(small["S_AE_Temperature"]), -10.0, 22.0);
            Assert.InRange(Number(small["E_AE_Temperature"]), -10.0, 22.0);
            Assert.True(Number(small["S_AE_WaterContent"]) > Number(small["S_BE_WaterContent"]));    // hygroscopic wheel
            Assert.True(Number(large["S_VelocityFace"]) < Number(small["S_VelocityFace"]));
            Assert.True(Number(large["S_TemperatureEfficiency"]) > Number(small["S_TemperatureEfficiency"]));
            Assert.Equal(1200, Number(small["WheelDiameter"]));
            // EATR is reported only when the pressures before the wheel are given.
            Assert.False(small.ContainsKey("EATR"));
            Assert.True(Number(large["EATR"]) > 0.005);       // extract side at higher pressure leaks into the supply
            Assert.True(Number(large["OACF"]) < 1);
            Assert.Equal("1", noAir["IsError"]);
            Assert.Equal("E001", noAir["DescriptionCode"]);
        }

        [Fact]
        public void DraverioCalculatesSingleAndCombinedPlateExchangers()
        {
            using var program = new ProgramRunner("004_DRAVERIO", "DRAVERIO");
            const string input = "\"type\":\"1\",\"airPressure\":\"101325\",\"packageWidth\":\"600\",\"temperature_supplyIn\":\"-15\",\"temperature_exhaustIn\":\"22\",\"airVolume_supplyIn\":\"1,2\",\"airVolume_exhaustIn\":\"1,2\",\"relHumidity_supplyIn\":\"80\",\"relHumidity_exhaustIn\":\"45\"";
            var single = Strings(program.Send("CALC|1.0.0@@@{" + input + "}"));
            var combi = Strings(program.Send("CALC|1.0.0@@@{" + input + ",\"Combi\":\"1\"}"));
            // Zero actual and standard volumes on both sides must give status 2.
            var wrong = Strings(program.Send("CALC|1.0.0@@@{\"airVolume_supplyIn\":\"0\",\"airVolume_exhaustIn\":\"0\",\"stdAirVolume_supplyIn\":\"0\",\"stdAirVolume_exhaustIn\":\"0\"}"));
            // A null type and the unreadable width "6.0.0" must come back as empty strings.
            var unreadable = Strings(program.Send("CALC|1.0.0@@@{" + input.Replace("\"1\",\"airPressure", "null,\"airPressure").Replace("\"600\"", "\"6.0.0\"") + "}"));

            // No errors means an empty string, not a missing key.
            Assert.Equal("", single["errors"]);
            Assert.InRange(Number(single["temperature_supplyOut"]), -15.0, 22.0);
            Assert.True(Number(single["condensation_exhaustOut"]) > 0);       // exhaust cooled below its dew point
            Assert.True(Number(combi["exchangeEfficiencyDry_supply"]) > Number(single["exchangeEfficiencyDry_supply"]));
            Assert.True(Number(combi["pressureDrop_supplyOut"]) > Number(single["pressureDrop_supplyOut"]));
            Assert.StartsWith("BP", single["bypassCode"]);
            Assert.Equal(("", ""), (unreadable["type"], unreadable["packageWidth"]));     // read as empty, not as zero
            Assert.Equal("2", wrong["status"]);
            // Errors are joined with '|'. The assertion drops empty entries.
            Assert.Equal(new[] { "1", "2" }, wrong["errors"].Split('|', StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void CalritixCalculatesFansFromTheNativeLibrary()
        {
            using var program = new ProgramRunner("005_CALRITIX", "CALRITIX");
            string log = Path.Combine(program.WorkingDirectory, "CALRITIX_Error.txt");
            File.Delete(log);
            string Command(string options, string key, int fans, string input, string path = ".")
            {
                var data = new Dictionary<string, string> { ["SET_XML_PATH_PC"] = path, ["KEY"] = key };
                // A count of zero leaves the field out.
                if (fans > 0) data["NUMBEROFFANS"] = fans.ToString();                       // 0: no count
                // More than one fan selects the grid calculation. Otherwise a single fan and motor
                // is calculated.
                if (input != null) data[fans > 1 ? "CALCULATE_FANGRID" : "GET_CALCULATION_FANMOTOR"] = input;
                return "CALC|1.0.0" + options + "@@@" + JsonConvert.SerializeObject(data);
            }

            // With this option only the product list comes back.
            var products = Strings(program.Send(Command("|GETONLYPRODUCTCODES", "1002", 1, "{}")));
            var low = Strings(program.Send(Command("", "1002", 1, "{\"0\":3000,\"1\":300}")));
            var high = Strings(program.Send(Command("", "K3G355-AY", 1, "{\"0\":3000,\"1\":500}")));
            // A grid takes key=value text, and the airflow is split across the fans: 12000 / 2 =
            // 6000.
            var grid = Strings(program.Send(Command("", "1003", 2, "FAN=1003;COUNT=2;AIRFLOW=12000;PRESSURE=600")));
            var unknown = Strings(program.Send(Command("", "9999", 1, "{\"0\":3000,\"1\":300}")));
            var noCount = Strings(program.Send(Command("", "1002", 0, "{\"0\":3000,\"1\":300}")));
            var noInput = Strings(program.Send(Command("", "1002", 1, null)));
            var nullInput = Strings(program.Send("CALC|1.0.0@@@{\"SET_XML_PATH_PC\":\".\",\"KEY\":\"1002\",\"GET_CALCULATION_FANMOTOR\":null}"));
            string wrongPath = program.Send(Command("", "1002", 1, "{\"0\":3000,\"1\":300}", "no-such-folder"));
            // The prerequisite check also fails with the product codes option.
            string wrongAgain = program.Send(Command("|GETONLYPRODUCTCODES", "1002", 1, "{}", "no-such-folder"));
            var pathAgain = Strings(program.Send(Command("|GETONLYPRODUCTCODES", "1002", 1, "{}")));

            Assert.Equal(new[] { "GET_PRODUCTS_PC" }, products.Keys);
            Assert.Contains("K3G355-AY", products["GET_PRODUCTS_PC"]);
            var lowPoint = JsonConvert.DeserializeObject<Dictionary<string, double>>(low["GET_CALCULATION_FANMOTOR"]);
            var highPoint = JsonConvert.DeserializeObject<Dictionary<string, double>>(high["GET_CALCULATION_FANMOTOR"]);
            Assert.Equal(0, lowPoint["STATUS"]);
            Assert.True(highPoint["2"] > lowPoint["2"] && highPoint["4"] > lowPoint["4"]);   // speed and electric power
            Assert.Equal(1.35, JsonConvert.DeserializeObject<Dictionary<string, double>>(low["GET_STANDARDS_FANMOTOR"])["0"]);
            Assert.Contains("CODE=K3G355-AY", low["GET_TECHNICAL_DATA_PC"]);
            Assert.False(grid.ContainsKey("GET_CALCULATION_FANMOTOR"));
            var gridOutput = JObject.Parse(grid["CALCULATE_FANGRID"]);
            Assert.Equal("0", (string)gridOutput["STATUS"]);
            Assert.Contains("AIRFLOW_PER_FAN=6000.0", (string)gridOutput["OUTPUT"]);
            Assert.Equal(1, JsonConvert.DeserializeObject<Dictionary<string, double>>(unknown["GET_CALCULATION_FANMOTOR"])["STATUS"]);
            Assert.Equal(low, noCount);                                      // one fan unless a count is given
            Assert.Contains("STATUS", noInput["GET_CALCULATION_FANMOTOR"]);
            Assert.Equal(noInput, nullInput);                                // a null value reads as none
            Assert.Equal("#ERROR:PREREQUISITES FAILED!", wrongPath);
            Assert.Equal("#ERROR:PREREQUISITES FAILED!", wrongAgain);
            // Each failed path setting writes one line to the log, so two failures give two lines.
            Assert.Equal(new[] { "SET_XML_PATH_PC returned error: 1", "SET_XML_PATH_PC returned error: 1" }, File.ReadAllLines(log));
            // After a failure the good path is set again and answers match the first ones.
            Assert.Equal(products, pathAgain);                               // the corrected path is set again
        }

        [Fact]
        public void BelvizoCalculatesCoilsAndCoilPairs()
        {
            using var program = new ProgramRunner("007_BELVIZO", "BELVIZO");
            const string coil = "\"TULIK1\":80,\"TULNT1\":60,\"LAHNT1\":40,\"OTKO1\":600,\"OTPI1\":1000,\"RIVISYYS1\":3,\"KIERROT1\":8,\"LAJA1\":2.5";
            var small = JsonConvert.DeserializeObject<Dictionary<string, float>>(program.Send("CALC|1.0.0@@@{\"ILTVIR1\":1.0,\"TULIT1\":-10," + coil + "}"));
            var large = JsonConvert.DeserializeObject<Dictionary<string, float>>(program.Send("CALC|1.0.0@@@{\"ILTVIR1\":2.0,\"TULIT1\":-10," + coil + "}"));
            var pair = JsonConvert.DeserializeObject<Dictionary<string, float>>(program.Send(
                "CALC|1.0.0@@@{\"TOIMINTA\":1,\"ILTVIR1\":1,\"TULIT1\":22,\"ILTVIR2\":1,\"TULIT2\":-10,\"NETVIR1\":0.6,\"siirtoaine\":1,\"LIUPI\":30," +
                "\"OTKO1\":600,\"OTPI1\":1000,\"RIVISYYS1\":6,\"KIERROT1\":8,\"LAJA1\":2.5,\"OTKO2\":600,\"OTPI2\":1000,\"RIVISYYS2\":6,\"KIERROT2\":8,\"LAJA2\":2.5}"));
            var noAir = JsonConvert.DeserializeObject<Dictionary<string, float>>(program.Send("CALC|1.0.0@@@{\"ILTVIR1\":0,\"TULIT1\":-10," + coil + "}"));

            // Every value of the answer reads as a float, and there are exactly 68 of them.
            Assert.Equal(68, small.Count);
            Assert.Equal(0, small["VIRHEKOODI"]);
            Assert.InRange(small["LAHIT1"], -10f, 50f);
            Assert.True(small["TEHO1"] > 0 && small["NETVIR1"] > 0 && small["PAINO1"] > 0);
            Assert.True(large["TEHO1"] > small["TEHO1"] && large["ILPAH1"] > small["ILPAH1"]);
            // The LAHNT1 input comes back unchanged.
            Assert.Equal(40f, large["LAHNT1"]);
            Assert.Equal(0, pair["VIRHEKOODI"]);
            Assert.InRange(pair["HYOTYSUHDE"], 0.2f, 0.9f);
            // In a pair, the power of one coil is the other's with its sign reversed, to 3
            // decimals.
            Assert.Equal(pair["TEHO2"], -pair["TEHO1"], 3);
            Assert.Equal(1, noAir["VIRHEKOODI"]);
        }
    }
}
