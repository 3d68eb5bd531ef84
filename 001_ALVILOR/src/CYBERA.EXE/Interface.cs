/*
 * Dispatches a request string to a versioned calculation and returns the result as text. The
 * request is split on "@@@": the first segment holds the command and version separated by '|', and
 * the second carries JSON data. The only route is CALC at version 1.0.0, handled by Calc.V_1_0_0.
 * That method reads numbered values, passes them to DBMDLL.Coil.ClCoil and serializes the coil's
 * fields as compact JSON. Problems with the command segment come back as "#ERROR:" strings, while
 * invalid JSON data throws from JObject.Parse to the caller.
 */
using Newtonsoft.Json.Linq;
using System;

namespace CYBERA.EXE
{
    public static class Interface
    {
        public static string Process(string input)
        {
            string[] separators = { "@@@" };
            // Example: "CALC|1.0.0@@@{"0":2}" gives two segments. StringSplitOptions.None keeps
            // empty segments, so "CALC|1.0.0@@@" yields an empty second segment.
            string[] lines = input.Split(separators, System.StringSplitOptions.None);

            // Check if there are enough lines for a valid program description
            if (lines.Length < 1)
            {
                return "#ERROR:NO COMMANDS!";
            }

            // Line1 contains main commands with version
            string[] mainCmds = lines[0].Split('|');
            if (mainCmds.Length < 1)
            {
                return "#ERROR:NO MAIN COMMAND!";
            }

            // Command and version are compared exactly and case-sensitively.
            if (mainCmds[0] == "CALC")
            {
                if(mainCmds.Length < 2)
                {
                    return "#ERROR:NO MAIN COMMAND PARAMETER!";
                }
                if (mainCmds[1] == "1.0.0")
                {
                    return Calc.V_1_0_0(lines);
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
        public static class Calc
        {
            public static string V_1_0_0(string[] input)
            {
                if (input.Length < 2 || input[1] == "")
                {
                    return "#ERROR:NO INPUT DATA!";
                }
                DBMDLL.Coil coil = new DBMDLL.Coil();

                int len = 100;

                double[] q = new double[len];
                // Only keys "0" through "99" are read. Other keys are ignored, and a missing key
                // leaves its slot at 0.
                JObject qJObject = JObject.Parse(input[1]);
                for(int i=0; i<len; i++)
                {
                    string iStr = i.ToString();
                    if (qJObject.ContainsKey(iStr))
                    {
                        q[i] = CYBERA.Helper.JSON.JObject_GetValue_Double(qJObject, iStr);
                    }
                }
                int status = coil.ClCoil(q);

                JObject jObject = new JObject();
                jObject.Add("Status", status);
                jObject.Add("CoilDesc", coil.CoilDesc);

                // Matching input and output connections are reported once; otherwise they appear
                // as "input / output".
                if(coil.CollInput == coil.CollOutput)
                    jObject.Add("Connections", coil.CollInput);
                else
                    jObject.Add("Connections", coil.CollInput + " / " + coil.CollOutput);

                // This depends only on the first value: exactly 2 gives 12.45, and anything else,
                // including a missing key (0), gives 16.45.
                if (q[0] == 2)
                    jObject.Add("TubeSize", 12.45);
                else
                    jObject.Add("TubeSize", 16.45);

                // Each vRis entry is keyed by its index and sits in the same object as Status,
                // CoilDesc, Connections and TubeSize.
                for (int i = 0; i < coil.vRis.Length; i++)
                {
                    string iStr = i.ToString();
                    jObject.Add(iStr, coil.vRis[i]);
                }

                return jObject.ToString(Newtonsoft.Json.Formatting.None);

            }
        }
    }
}
