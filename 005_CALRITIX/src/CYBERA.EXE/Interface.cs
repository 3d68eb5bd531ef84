/*
 * Turns one text request into a JSON reply by calling a native calculation library. Process splits
 * the request on "@@@", checks that the first segment reads "CALC|1.0.0", and passes all segments
 * to V_1_0_0. V_1_0_0 reads the JSON in the second segment into static fields, makes sure the
 * library's XML path and product list are loaded, and then runs the native calls, each of which
 * adds one JSON-string entry to DllOutput. The path and the product list are kept in static fields
 * across requests, while DllOutput is replaced at the start of each request. Failures come back as
 * text starting with "#ERROR:".
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Serialization;
using static CYBERA.EXE.Interface.Calc;


namespace CYBERA.EXE
{
    public static class Interface
    {
        public static string Process(string input)
        {
            // Decode input into its individual parts
            string[] commands = input.Split(new string[] { "@@@" }, StringSplitOptions.None);
            // Split returns at least one element even for an empty string, so an empty request
            // reaches the command check below as a single "" segment.
            if (commands.Length < 1)
            {
                return "#ERROR:NO COMMANDS!";
            }
            // The first segment holds pipe-separated fields: the command name, the version, and an
            // optional mode read in V_1_0_0, as in "CALC|1.0.0|GETONLYPRODUCTCODES@@@{...}".
            string[] mainCommand = commands[0].Split('|');
            if (mainCommand.Length < 1)
            {
                return "#ERROR:NO MAIN COMMAND!";
            }
            // Check MAIN COMMAND
            if (mainCommand[0] == "CALC")
            {
                // Check if version number is found
                if (mainCommand.Length < 2)
                {
                    // Reached for a bare "CALC" with no version field.
                    return "#ERROR:NO MAIN COMMAND PARAMETER!";
                }

                // Only the exact text "1.0.0" matches; no version comparison is done, so "1.0" or
                // "1.0.0 " falls to the error branch.
                if (mainCommand[1] == "1.0.0")
                {
                    // The whole segment array is passed so that V_1_0_0 can re-read the mode from
                    // segment 0 and the JSON from segment 1.
                    return V_1_0_0(commands);
                }
                else
                {
                    return "#ERROR:MAIN COMMAND PARAMETER '" + mainCommand[0] + "' UNKNOWN VERSION!";
                }
            }
            else
            { 
                // Command names compare case-sensitively, so "calc" lands here.
                return "#ERROR:UNKNOWN COMMAND!";
            }

        }

        /// <summary>
        /// Holds the native entry points, the per-request inputs and the cached library state;
        /// every field is static and is shared by all requests in the process.
        /// </summary>
        public static class Calc
        {
            // DLL-IMPORTS

            [DllImport("EbmPapstFan.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int SET_XML_PATH_PC([MarshalAs(UnmanagedType.AnsiBStr)] string pfad);

            /// <summary>
            /// The library writes a semicolon-separated list into the string passed by reference,
            /// and its return value is read as the product count in GetManufacturerProductCodes.
            /// </summary>
            [DllImport("EbmPapstFan.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int GET_PRODUCTS_PC([MarshalAs(UnmanagedType.AnsiBStr)] ref string fanDescription);

            /// <summary>
            /// INPUT and OUTPUT are marshaled as native double arrays, and the wrapper allocates
            /// 100 elements for each; KEY goes out as an ANSI string.
            /// </summary>
            [DllImport("EbmPapstFan.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int GET_CALCULATION_FANMOTOR(int s1, int s2,
            [MarshalAs(UnmanagedType.LPArray)] double[] INPUT,
            [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder KEY, int z1, int z2,
            [MarshalAs(UnmanagedType.LPArray)] double[] OUTPUT);

            /// <summary>
            /// The wrapper sends SIZE, TYP, ISOCLASS and PROTECTION as empty builders and reads
            /// back only the OUTPUT array and the return code.
            /// </summary>
            [DllImport("EbmPapstFan.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int GET_STANDARDS_FANMOTOR(
            [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder KEY,
            [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder SIZE,
            [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder TYP,
            [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder ISOCLASS,
            [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder PROTECTION, int z1, int z2,
            [MarshalAs(UnmanagedType.LPArray)] double[] OUTPUT);

            /// <summary>
            /// The text result comes back through the by-reference buffer string.
            /// </summary>
            [DllImport("EbmPapstFan.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int GET_TECHNICAL_DATA_PC([MarshalAs(UnmanagedType.AnsiBStr)] string fanDescription, ref string buffer);

            /// <summary>
            /// Takes the grid description as text and returns the result text through the
            /// by-reference buffer.
            /// </summary>
            [DllImport("EbmPapstFan.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int CALCULATE_FANGRID([MarshalAs(UnmanagedType.AnsiBStr)] string fanDescription, ref string buffer);

            // MAIN COMMANDS:

            // MAIN COMMAND 'CALC' VERSION 1
            public static string V_1_0_0(string[] input)
            {
                // A missing or empty second segment stops here, before any static field changes.
                if (input.Length < 2 || input[1] == "")
                {
                    return "#ERROR:NO INPUT DATA!";
                }
                // Segment 0 is split again only to read the optional third field, the mode.
                string[] mainCommand = input[0].Split('|');

                // A fresh dictionary for each request; the wrappers use Add, so reusing the old
                // one would throw on a repeated key.
                DllOutput = new Dictionary<string, string>();

                // Must run before CheckPreRequisities, which compares the XML path read here with
                // the cached one. Its return value is always 0 and is ignored.
                DeserializeDllInput(input[1]);

                // A non-zero code means the XML path or the product list could not be set up; the
                // detail goes to the error log.
                if (CheckPreRequisities() != 0)
                {
                    return "#ERROR:PREREQUISITES FAILED!";
                }

                // In this mode the reply holds only the GET_PRODUCTS_PC entry that
                // CheckPreRequisities added.
                if (mainCommand.Length >= 3 && mainCommand[2] == "GETONLYPRODUCTCODES")
                {
                    return JsonConvert.SerializeObject(DllOutput, Formatting.None);
                }
                else
                {
                    // A NUMBEROFFANS of 0 or 1 takes the single-fan path, and so does a missing or
                    // non-numeric value, which is read as -1; 2 or more takes the grid path.
                    if (NumberOfParallelFans <= 1)
                    {
                        GET_CALCULATION_FANMOTOR();
                    }
                    else
                    {
                        CALCULATE_FANGRID();
                    }

                    // Standards and technical data run after either branch. The return codes of
                    // all these calls are ignored here and appear only as STATUS inside each
                    // entry.
                    GET_STANDARDS_FANMOTOR();

                    GET_TECHNICAL_DATA_PC();
                }

                // Each value in DllOutput is itself a JSON string, so the caller must parse each
                // value a second time.
                return JsonConvert.SerializeObject(DllOutput, Formatting.None);
            }

            // END OF MAIN COMMANDS:

            public class ManufacturerProductCodeClass
            {
                [XmlIgnore]
                public string ProductID = "";
                [XmlIgnore]
                public string ProductCode = "";
            }

            /// <summary>
            /// The path the library last accepted. Empty means no call has succeeded yet or the
            /// last call failed, which forces a new native call on the next request.
            /// </summary>
            private static string RememberInput_SetXMLPath = "";
            /// <summary>
            /// Product cache tied to that path; it is cleared whenever the path is set again.
            /// </summary>
            private static List<ManufacturerProductCodeClass> RememberInput_ManufacturerProductCodes = new List<ManufacturerProductCodeClass>();

            /// <summary>
            /// Per-request inputs filled by DeserializeDllInput; each is "" when its key is absent.
            /// </summary>
            private static string SET_XML_PATH_PC_input_string = "";
            private static string GET_CALCULATION_FANMOTOR_input_JSON = "";
            private static string Key_input_string = "";
            private static string CALCULATE_FANGRID_input_string = "";

            /// <summary>
            /// Overwritten on every request, and set to -1 for missing or non-numeric values.
            /// </summary>
            private static int NumberOfParallelFans = 1;

            private static Dictionary<string, string> DllOutput = new Dictionary<string, string>();

            // DLL COMMANDS:

            public static int DeserializeDllInput(string dllInput)
            {
                int result = 0;

                // Deserialize the JSON string into a dictionary
                Dictionary<string, string> sourceJSONDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(dllInput);

                SET_XML_PATH_PC_input_string = JSON_GetStringValue(sourceJSONDictionary, "SET_XML_PATH_PC");
                Key_input_string = JSON_GetStringValue(sourceJSONDictionary, "KEY");
                // Stored as raw text and parsed again in GET_CALCULATION_FANMOTOR, so the sender
                // embeds it as a JSON string such as "{\"0\":1.5,\"3\":20}".
                GET_CALCULATION_FANMOTOR_input_JSON = JSON_GetStringValue(sourceJSONDictionary, "GET_CALCULATION_FANMOTOR");
                CALCULATE_FANGRID_input_string = JSON_GetStringValue(sourceJSONDictionary, "CALCULATE_FANGRID");
                // NUMBEROFFANS arrives as a string and is converted here; see JSON_GetIntValue for
                // the -1 fallback.
                NumberOfParallelFans = JSON_GetIntValue(sourceJSONDictionary, "NUMBEROFFANS");

                return result;
            }

            public static int CheckPreRequisities()
            {
                int result = 0;

                // The library is configured when no path is cached yet or the requested path
                // differs from the cached one; an unchanged path skips the native call.
                if (RememberInput_SetXMLPath == "" || RememberInput_SetXMLPath != SET_XML_PATH_PC_input_string)
                {
                    // Cleared first so that products loaded for an old path are not served for a
                    // new one; the count check below then reloads them.
                    RememberInput_ManufacturerProductCodes = new List<ManufacturerProductCodeClass>();
                    result = SetXMLPath();
                    if (result != 0)
                    {
                        CYBERA.Helper.Log.Error("SET_XML_PATH_PC returned error: " + result.ToString());
                        return result;
                    }

                }

                // Also reloads when an earlier load left the list empty, as happens when
                // GET_PRODUCTS_PC reports no products.
                if (RememberInput_ManufacturerProductCodes.Count == 0)
                {
                    result = GetManufacturerProductCodes();
                    if (result != 0)
                    {
                        CYBERA.Helper.Log.Error("GetManufacturerProductCodes returned error: " + result.ToString());
                        return result;
                    }
                }

                // After a successful load the list is not empty, so this entry is present in every
                // reply that passes the prerequisites.
                if (RememberInput_ManufacturerProductCodes.Count > 0)
                {
                    DllOutput.Add("GET_PRODUCTS_PC", JsonConvert.SerializeObject(RememberInput_ManufacturerProductCodes, Formatting.None));
                }

                return 0;
            }

            // Helper functions for prerequsities
            private static int SetXMLPath()
            {
                // A return of 0 counts as success; any other value is passed back as the error
                // code.
                int result = SET_XML_PATH_PC(SET_XML_PATH_PC_input_string);
                if (result == 0)
                {
                    RememberInput_SetXMLPath = SET_XML_PATH_PC_input_string;
                }
                else
                {
                    // Clearing the cache on failure makes the next request call the library again,
                    // even with the same path.
                    RememberInput_SetXMLPath = "";
                }
                return result;
            }

            private static int GetManufacturerProductCodes()
            {
                RememberInput_ManufacturerProductCodes = new List<ManufacturerProductCodeClass>();

                // create and initialize buffer
                string fanDescription = new string('\0', 4000);

                // call GET_PRODUCTS_PC
                int result = GET_PRODUCTS_PC(ref fanDescription);

                // The return value is read as the product count; zero or a negative value counts
                // as failure and leaves the list empty.
                if (result < 1)
                {
                    return -1;
                }

                // Fields alternate between ID and code: a count of 2 with "A1;C1;A2;C2" gives the
                // pairs (A1,C1) and (A2,C2).
                string[] fanProducts = fanDescription.Split(';');

                // The loop is bounded by the returned count, not by the split length, so it
                // requires at least twice that many fields in the buffer.
                for (int i = 0; i < result; i++)
                {
                    ManufacturerProductCodeClass manufacturerProductCode = new ManufacturerProductCodeClass();

                    manufacturerProductCode.ProductID = fanProducts[2 * i];
                    manufacturerProductCode.ProductCode = fanProducts[2 * i + 1];

                    RememberInput_ManufacturerProductCodes.Add(manufacturerProductCode);
                }
                return 0;
            }

            /// <summary>
            /// Linear search that returns the first matching code, or "" when the ID is not cached.
            /// </summary>
            private static string GetManufacturerProductCode(string productID)
            {
                foreach (ManufacturerProductCodeClass item in RememberInput_ManufacturerProductCodes)
                {
                    if (item.ProductID == productID)
                    {
                        return item.ProductCode;
                    }
                }
                return "";
            }

            public static int GET_CALCULATION_FANMOTOR()
            {
                // Deserialize the JSON string into a dictionary
                Dictionary<string, double> sourceJSONDictionary = JsonConvert.DeserializeObject<Dictionary<string, double>>(GET_CALCULATION_FANMOTOR_input_JSON) ?? new Dictionary<string, double>();

                // Create and initialize Input1
                double[] Input1 = new double[100];
                // Keys other than "0" through "99" are ignored, and missing indexes become 0.0.
                // For example, {"0":1.5,"3":20} sets Input1[0] to 1.5 and Input1[3] to 20. An
                // empty value deserializes to null and falls back to an empty dictionary, which
                // gives all zeros.
                for (int i = 0; i < 100; i++)
                {
                    if (sourceJSONDictionary.ContainsKey(i.ToString()))
                    {
                        Input1[i] = sourceJSONDictionary[i.ToString()];
                    }
                    else
                    {
                        Input1[i] = 0.0;
                    }

                }

                // Create and initialize Key1
                System.Text.StringBuilder Key1 = new StringBuilder(Key_input_string);

                // Initialize other parameters
                int s1 = 0;
                int s2 = 0;
                int z1 = 0;
                int z2 = 0;

                // Create and initialize Output1
                double[] Output1 = new double[100];

                // Call GET_CALCULATION_FANMOTOR function
                int result = GET_CALCULATION_FANMOTOR(s1, s2, Input1, Key1, z1, z2, Output1);

                // Fill JSON
                Dictionary<string, double> outputDictionary = new Dictionary<string, double>();
                // All 100 output slots are copied. STATUS holds the native return code as a number
                // beside them.
                for (int i = 0; i < 100; i++)
                {
                    outputDictionary.Add(i.ToString(), Output1[i]);
                }
                outputDictionary.Add("STATUS", result);

                // Stored under the same name as the request key.
                DllOutput.Add("GET_CALCULATION_FANMOTOR", JsonConvert.SerializeObject(outputDictionary, Formatting.None));

                return result;
            }

            public static int GET_STANDARDS_FANMOTOR()
            {
                // Uses the same KEY as the calculation.
                System.Text.StringBuilder keyStandards1 = new StringBuilder(Key_input_string);
                int zStandards1 = 0;
                int zStandards2 = 0;
                StringBuilder size = new StringBuilder();
                StringBuilder typ = new StringBuilder();
                StringBuilder isoclass = new StringBuilder();
                StringBuilder protection = new StringBuilder();
                double[] pOutputStandards1 = new double[100];

                int result = GET_STANDARDS_FANMOTOR(keyStandards1, size, typ, isoclass, protection, zStandards1, zStandards2, pOutputStandards1);

                // Fill JSON
                Dictionary<string, double> outputDictionary = new Dictionary<string, double>();
                for (int i = 0; i < 100; i++)
                {
                    outputDictionary.Add(i.ToString(), pOutputStandards1[i]);
                }
                outputDictionary.Add("STATUS", result);

                DllOutput.Add("GET_STANDARDS_FANMOTOR", JsonConvert.SerializeObject(outputDictionary, Formatting.None));

                return result;
            }

            public static int GET_TECHNICAL_DATA_PC()
            {
                // create and initialize buffer
                string buffer = new string('\0', 4000);

                // call GET_TECHNICAL_DATA_PC
                int result = GET_TECHNICAL_DATA_PC(Key_input_string, ref buffer);

                // STATUS is stored as text here, unlike the numeric STATUS in the array-based
                // results, because this dictionary holds strings.
                Dictionary<string, string> outputDictionary = new Dictionary<string, string>();
                outputDictionary.Add("OUTPUT", buffer);
                outputDictionary.Add("STATUS", result.ToString());

                DllOutput.Add("GET_TECHNICAL_DATA_PC", JsonConvert.SerializeObject(outputDictionary, Formatting.None));

                return result;
            }

            /// <summary>
            /// Passes the raw CALCULATE_FANGRID request string and a buffer of one million
            /// characters for the grid text result, against 4000 in the other buffer calls.
            /// </summary>
            public static int CALCULATE_FANGRID()
            {
                // create and initialize buffer
                string buffer = new string('\0', 1000000);

                // call CALCULATE_FANGRID
                int result = CALCULATE_FANGRID(CALCULATE_FANGRID_input_string, ref buffer);

                Dictionary<string, string> outputDictionary = new Dictionary<string, string>();
                outputDictionary.Add("OUTPUT", buffer);
                outputDictionary.Add("STATUS", result.ToString());

                DllOutput.Add("CALCULATE_FANGRID", JsonConvert.SerializeObject(outputDictionary, Formatting.None));

                return result;
            }

            // Other functions

            private static string JSON_GetStringValue(Dictionary<string, string> sourceJSONDictionary, string keyName)
            {
                // An absent key and a JSON null both come back as "", so callers never receive
                // null.
                if (!sourceJSONDictionary.ContainsKey(keyName))
                {
                    return "";
                }

                return sourceJSONDictionary[keyName] ?? "";
            }

            private static int JSON_GetIntValue(Dictionary<string, string> sourceJSONDictionary, string keyName)
            {
                string strValue = JSON_GetStringValue(sourceJSONDictionary, keyName);
                try
                {
                    // Convert.ToInt32 throws on "" and on non-numeric text, so an absent
                    // NUMBEROFFANS yields -1 rather than 0, while "3" yields 3.
                    return Convert.ToInt32(strValue);
                }
                catch
                {
                    return -1;
                }
            }
        }
    }
}
