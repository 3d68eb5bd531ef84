/*
 * Takes one decoded request text, picks a handler from its first segment and, for CALC version
 * 1.0.0, runs a calculation on a shared static object and returns the results as JSON. Process
 * splits the request on "@@@", reads the command name and version from the first segment split on
 * '|', and hands the whole segment array to Calc.V_1_0_0, which reads a JSON object of string
 * values from the second segment. The three static objects in Calc live for the whole process, so
 * each call starts from the state the previous call left behind. Checks made here are reported as
 * strings beginning with "#ERROR:", while exceptions from the JSON and calculation calls are not
 * caught here.
 */
using System;
using CYBERA.Helper;
using Newtonsoft.Json;
using RekPlus;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace CYBERA.EXE
{
    /// <summary>
    /// Start and Stop have empty bodies; the program's Main calls Start once before its read loop,
    /// and Program.Exit calls Stop just before the process ends.
    /// </summary>
    public static class Initialize
    {
        /// <summary>
        /// Main INITIALIZE entry point.
        /// </summary>
        public static void Start()
        {
        }

        /// <summary>
        /// Main Exit entry point.
        /// </summary>
        public static void Stop()
        {
        }
    }

    /// <summary>
    /// Receives every request the program reads and holds no state of its own; all state sits in
    /// the static fields of Calc.
    /// </summary>
    public static class Interface
    {
        /// <summary>
        /// Returns either the JSON reply of the matching handler or an "#ERROR:" text, e.g.
        /// "CALC|1.0.0@@@{\"altitude\":\"120\"}" splits into "CALC|1.0.0" and the JSON part, the
        /// first of these into "CALC" and "1.0.0", so Calc.V_1_0_0 gets both parts.
        /// </summary>
        public static string Process( string input )
        {
            // The separator has several characters, so the string-array overload of Split is
            // needed; StringSplitOptions.None keeps empty segments, so "CALC|1.0.0@@@" yields an
            // empty second segment that V_1_0_0 turns into an error.
            string[] commandSeparator = new string[] { "@@@" };
            string[] commands = input.Split(commandSeparator, StringSplitOptions.None);

            if (commands.Length < 1)
            {
                return "#ERROR:NO COMMANDS!";
            }

            // Name and version are separated by '|' inside the first segment; any further '|'
            // fields after the version are ignored.
            string[] mainCommand = commands[0].Split('|');
            if (mainCommand.Length < 1)
            {
                return "#ERROR:NO MAIN COMMAND!";
            }

            // The comparison is exact and case-sensitive, so "calc" gets the unknown-command
            // error.
            if (mainCommand[0] == "CALC")
            {
                // A first segment of just "CALC" splits into one element, so it has no version.
                if (mainCommand.Length < 2)
                {
                    return "#ERROR:NO MAIN COMMAND PARAMETER!";
                }
                else if (mainCommand[1] == "1.0.0")
                {
                    // The whole segment array is passed on, so the handler finds its JSON at index
                    // 1; segments after index 1 are not read.
                    return Calc.V_1_0_0(commands);
                }
                else
                {
                    return "#ERROR:MAIN COMMAND PARAMETER 'CALC' UNKNOWN VERSION!";
                }
            }
            else
            {
                return "#ERROR:UNKNOWN COMMAND!";
            }
        }

        /// <summary>
        /// The three static objects are shared by all requests; Program handles one request at a
        /// time, so each call sees Recup exactly as the previous call left it.
        /// </summary>
        public static class Calc
        {
            /// <summary>
            /// Receives the inputs, is handed to whichever calculator runs, and is then read back
            /// for every reply value.
            /// </summary>
            [XmlIgnore]
            private static Recuperator Recup = new Recuperator();
            /// <summary>
            /// Used when Combi is missing, zero, negative or unparsable.
            /// </summary>
            [XmlIgnore]
            private static RekCalculator Calc_Single = new RekCalculator();
            /// <summary>
            /// Used only when Combi parses to a value above zero.
            /// </summary>
            [XmlIgnore]
            private static RekCalculatorCombi Calc_Combi = new RekCalculatorCombi();

            /// <summary>
            /// Resets results, copies the known input keys onto Recup, runs one calculator followed
            /// by solve_bypassWidth, then reuses the dictionary to build a flat JSON reply of
            /// strings.
            /// </summary>
            public static string V_1_0_0(string [] input)
            {
                // Length is checked first so that input[1] can be read; an empty data segment
                // returns an error before the shared object is touched.
                if (input.Length < 2 || input[1] == "")
                {
                    return "#ERROR:NO INPUT DATA!";
                }
                // Runs before any input is set; fields whose keys are absent from the request are
                // not assigned below, so they keep whatever the shared object already holds.
                Recup.deleteResults();

                // Keys are matched case-sensitively; malformed JSON makes DeserializeObject throw,
                // and nothing in this method catches it.
                Dictionary<string, string> inputs = JsonConvert.DeserializeObject<Dictionary<string, string>>(input[1]);

                if(inputs.ContainsKey("type"))
                {
                    Recup.type = TypeConverter.ToInt(inputs["type"]);
                }
                if (inputs.ContainsKey("airPressure"))
                {
                    Recup.airPressure = TypeConverter.ToDouble(inputs["airPressure"]);
                }
                if (inputs.ContainsKey("altitude"))
                {
                    Recup.altitude = TypeConverter.ToDouble(inputs["altitude"]);
                }
                if (inputs.ContainsKey("packageWidth"))
                {
                    Recup.packageWidth = TypeConverter.ToDouble(inputs["packageWidth"]);
                }
                if (inputs.ContainsKey("bypassBlindedSite"))
                {
                    // The int result is cast to a byte, so values from 0 to 255 are stored as
                    // given.
                    Recup.bypassBlindedSite = (Byte)TypeConverter.ToInt(inputs["bypassBlindedSite"]);
                }
                if (inputs.ContainsKey("bypassMountingEdgeSize"))
                {
                    Recup.bypassMountingEdgeSize = (Byte)TypeConverter.ToInt(inputs["bypassMountingEdgeSize"]);
                }
                if (inputs.ContainsKey("temperature_supplyIn"))
                {
                    Recup.temperature_supplyIn = TypeConverter.ToDouble(inputs["temperature_supplyIn"]);
                }
                if (inputs.ContainsKey("temperature_exhaustIn"))
                {
                    Recup.temperature_exhaustIn = TypeConverter.ToDouble(inputs["temperature_exhaustIn"]);
                }
                if (inputs.ContainsKey("stdAirVolume_supplyIn"))
                {
                    Recup.stdAirVolume_supplyIn = TypeConverter.ToDouble(inputs["stdAirVolume_supplyIn"]);
                }
                if (inputs.ContainsKey("airVolume_supplyIn"))
                {
                    Recup.airVolume_supplyIn = TypeConverter.ToDouble(inputs["airVolume_supplyIn"]);
                }
                if (inputs.ContainsKey("stdAirVolume_exhaustIn"))
                {
                    Recup.stdAirVolume_exhaustIn = TypeConverter.ToDouble(inputs["stdAirVolume_exhaustIn"]);
                }
                if (inputs.ContainsKey("airVolume_exhaustIn"))
                {
                    Recup.airVolume_exhaustIn = TypeConverter.ToDouble(inputs["airVolume_exhaustIn"]);
                }
                if (inputs.ContainsKey("relHumidity_supplyIn"))
                {
                    Recup.relHumidity_supplyIn = TypeConverter.ToDouble(inputs["relHumidity_supplyIn"]);
                }
                if (inputs.ContainsKey("relHumidity_exhaustIn"))
                {
                    Recup.relHumidity_exhaustIn = TypeConverter.ToDouble(inputs["relHumidity_exhaustIn"]);
                }
                // Defaults to 0, so a missing Combi key selects the single calculator; an
                // unparsable value becomes Empty_Int, which is negative and also selects it.
                int combi = 0;
                if (inputs.ContainsKey("Combi"))
                {
                    combi = TypeConverter.ToInt(inputs["Combi"]);
                }
                if (combi>0)
                {
                    // Both branches call solve_bypassWidth on the same Recup after process, so the
                    // branches differ only in which calculator runs.
                    Calc_Combi.process(Recup);
                    Recup.solve_bypassWidth();
                }
                else
                {
                    Calc_Single.process(Recup);
                    Recup.solve_bypassWidth();
                }

                // The input dictionary is reused for the reply; it must be cleared first because
                // Add throws on an existing key, and many reply keys such as type and altitude are
                // also input keys.
                inputs.Clear();
                // Every reply value is a string; status is written as its integer value.
                inputs.Add("status", TypeConverter.ToString((int)Recup.status));
                // Each id is followed by '|', so error ids 3 and 7 give "3|7|" and an empty list
                // gives an empty string.
                string errorIds = "";
                foreach(Message error in Recup.errors)
                {
                    errorIds += TypeConverter.ToString((int)error.id);
                    errorIds += "|";
                }
                inputs.Add("errors", errorIds);
                string warningIds = "";
                foreach (Message warning in Recup.warnings)
                {
                    warningIds += TypeConverter.ToString((int)warning.id);
                    warningIds += "|";
                }
                inputs.Add("warnings", warningIds);
                inputs.Add("packageHeight", TypeConverter.ToString(Recup.packageHeight));
                inputs.Add("packageLength", TypeConverter.ToString(Recup.packageLength));
                inputs.Add("packageD", TypeConverter.ToString(Recup.packageD));
                inputs.Add("packageF", TypeConverter.ToString(Recup.packageF));
                inputs.Add("airPressure", TypeConverter.ToString(Recup.airPressure,1));
                inputs.Add("altitude", TypeConverter.ToString(Recup.altitude,1));
                inputs.Add("type", TypeConverter.ToString(Recup.type));
                inputs.Add("packageWidth", TypeConverter.ToString(Recup.packageWidth,1));
                inputs.Add("bypassBlindedSite", TypeConverter.ToString(Recup.bypassBlindedSite));
                inputs.Add("bypassMountingEdgeSize", TypeConverter.ToString(Recup.bypassMountingEdgeSize));
                // bypassCode is the only value added without going through TypeConverter.
                inputs.Add("bypassCode", Recup.bypassCode);
                inputs.Add("temperature_supplyIn", TypeConverter.ToString(Recup.temperature_supplyIn,1));
                inputs.Add("temperature_exhaustIn", TypeConverter.ToString(Recup.temperature_exhaustIn,1));
                inputs.Add("stdAirVolume_supplyIn", TypeConverter.ToString(Recup.stdAirVolume_supplyIn, 3));
                inputs.Add("airVolume_supplyIn", TypeConverter.ToString(Recup.airVolume_supplyIn, 3));
                inputs.Add("stdAirVolume_exhaustIn", TypeConverter.ToString(Recup.stdAirVolume_exhaustIn, 3));
                inputs.Add("airVolume_exhaustIn", TypeConverter.ToString(Recup.airVolume_exhaustIn, 3));
                inputs.Add("relHumidity_supplyIn", TypeConverter.ToString(Recup.relHumidity_supplyIn,1));
                inputs.Add("absHumidity_supplyIn", TypeConverter.ToString(Recup.absHumidity_supplyIn, 3));
                inputs.Add("relHumidity_exhaustIn", TypeConverter.ToString(Recup.relHumidity_exhaustIn, 1));
                inputs.Add("absHumidity_exhaustIn", TypeConverter.ToString(Recup.absHumidity_exhaustIn,3));
                inputs.Add("faceAirVelocity_supplyIn", TypeConverter.ToString(Recup.faceAirVelocity_supplyIn,2));
                inputs.Add("faceAirVelocity_exhaustIn", TypeConverter.ToString(Recup.faceAirVelocity_exhaustIn,2));
                // Here the reply keys differ from the field names: st_ fields are published under
                // std keys.
                inputs.Add("stdFaceAirVelocity_supplyIn", TypeConverter.ToString(Recup.st_faceAirVelocity_supplyIn, 2));
                inputs.Add("stdFaceAirVelocity_exhaustIn", TypeConverter.ToString(Recup.st_faceAirVelocity_exhaustIn, 2));
                inputs.Add("enthalpy_supplyIn", TypeConverter.ToString(Recup.enthalpy_supplyIn,2));
                inputs.Add("enthalpy_exhaustIn", TypeConverter.ToString(Recup.enthalpy_exhaustIn,2));
                inputs.Add("faceAirVelocity_supplyOut", TypeConverter.ToString(Recup.faceAirVelocity_supplyOut, 2));
                inputs.Add("faceAirVelocity_exhaustOut", TypeConverter.ToString(Recup.faceAirVelocity_exhaustOut, 2));
                inputs.Add("pressureDrop_supplyOut", TypeConverter.ToString(Recup.pressureDrop_supplyOut,1));
                inputs.Add("pressureDrop_exhaustOut", TypeConverter.ToString(Recup.pressureDrop_exhaustOut,1));
                inputs.Add("stdPressureDrop_supplyOut", TypeConverter.ToString(Recup.st_pressureDrop_supplyOut, 1));
                inputs.Add("stdPressureDrop_exhaustOut", TypeConverter.ToString(Recup.st_pressureDrop_exhaustOut, 1));
                inputs.Add("exchangeEfficiencyWet_supply", TypeConverter.ToString(Recup.exchangeEfficiencyWet_supply,1));
                inputs.Add("exchangeEfficiencyWet_exhaust", TypeConverter.ToString(Recup.exchangeEfficiencyWet_exhaust,1));
                inputs.Add("exchangeEfficiencyDry_supply", TypeConverter.ToString(Recup.exchangeEfficiencyDry_supply,1));
                inputs.Add("exchangeEfficiencyDry_exhaust", TypeConverter.ToString(Recup.exchangeEfficiencyDry_exhaust,1));
                inputs.Add("temperature_supplyOut", TypeConverter.ToString(Recup.temperature_supplyOut,1));
                inputs.Add("temperature_exhaustOut", TypeConverter.ToString(Recup.temperature_exhaustOut, 1));
                inputs.Add("temperatureCond_exhaustIn", TypeConverter.ToString(Recup.temperatureCond_exhaustIn,1));
                inputs.Add("temperatureCond_supplyIn", TypeConverter.ToString(Recup.temperatureCond_supplyIn,1));
                inputs.Add("absHumidity_supplyOut", TypeConverter.ToString(Recup.absHumidity_supplyOut,3));
                inputs.Add("relHumidity_supplyOut", TypeConverter.ToString(Recup.relHumidity_supplyOut,1));
                inputs.Add("absHumidity_exhaustOut", TypeConverter.ToString(Recup.absHumidity_exhaustOut,3));
                inputs.Add("relHumidity_exhaustOut", TypeConverter.ToString(Recup.relHumidity_exhaustOut,1));
                inputs.Add("enthalpy_supplyOut", TypeConverter.ToString(Recup.enthalpy_supplyOut,2));
                inputs.Add("enthalpy_exhaustOut", TypeConverter.ToString(Recup.enthalpy_exhaustOut,2));
                inputs.Add("heatRecoveryWet_supply", TypeConverter.ToString(Recup.heatRecoveryWet_supply, 3));
                inputs.Add("heatRecoveryWet_exhaust", TypeConverter.ToString(Recup.heatRecoveryWet_exhaust, 3));
                inputs.Add("condensation_supplyOut", TypeConverter.ToString(Recup.condensation_supplyOut, 3));
                inputs.Add("condensation_exhaustOut", TypeConverter.ToString(Recup.condensation_exhaustOut, 3));
                inputs.Add("condensation_exhaustOut_gkg", TypeConverter.ToString(Recup.condensation_exhaustOut_gkg, 3));
                inputs.Add("condensation_supplyOut_gkg", TypeConverter.ToString(Recup.condensation_supplyOut_gkg, 3));
                inputs.Add("airVolume_supplyOut", TypeConverter.ToString(Recup.airVolume_supplyOut, 3));
                inputs.Add("airVolume_exhaustOut", TypeConverter.ToString(Recup.airVolume_exhaustOut, 3));
                inputs.Add("airVolume_supplyIn_kgh", TypeConverter.ToString(Recup.airVolume_supplyIn_kgh, 3));
                inputs.Add("airVolume_exhaustIn_kgh", TypeConverter.ToString(Recup.airVolume_exhaustIn_kgh, 3));

                // Formatting.None writes the flat object on one line without indentation.
                return JsonConvert.SerializeObject(inputs,Formatting.None);
            }
        }
    }
}
