/*
 * Answers one request line: the text is split at "@@@" into segments, and the first segment's
 * "|"-separated fields choose the handler. Only "CALC" with version "1.0.0" goes on, to a plugin's
 * SelectFans. Every other case returns a string beginning "#ERROR:".
 */
using System;
namespace CYBERA.EXE
{
    public static class Interface
    {
        public static string Process(string input)
        {
            var commandSeparator = new string[] { "@@@" };
            var commands = input.Split(commandSeparator, System.StringSplitOptions.None);

            if(commands.Length < 1)
            {                
                return "#ERROR:NO COMMANDS!";
            }

            // For "CALC|1.0.0@@@data", commands is ["CALC|1.0.0", "data"] and this gives ["CALC",
            // "1.0.0"].
            var mainCommand = commands[0].Split(new char[] { '|' });

            if(mainCommand.Length < 1)
            {                
                return "#ERROR:NO MAIN COMMAND!";
            }

            if(mainCommand[0] == "CALC")
            {
                if(mainCommand.Length < 2)
                {                    
                    return "#ERROR:NO MAIN COMMAND PARAMETER!";
                }

                if (mainCommand[1] == "1.0.0")
                {
                    // The whole segment array is passed on; V_1_0_0 reads only index 1 ("data"
                    // above) and ignores any later segments.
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

        public static class Calc
        {
            /// <summary>
            /// Built once, when Calc is first used; the ?? uses PluginLib.PlugInSelect if the
            /// class-id lookup returns null, and a failure here surfaces as a type-initialization
            /// exception.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            private static PluginLib.PlugInSelect Dll = (PluginLib.PlugInSelect)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("19D8B030-AAA7-4CDA-BCC6-9A154C688413")) ?? typeof(PluginLib.PlugInSelect));
            public static string V_1_0_0(string[] input)
            {
                if (input.Length < 2)
                {
                    return "#ERROR:NO INPUT DATA!";
                }
                string selected;
                Dll.SelectFans(input[1], out selected);
                return selected;
                
            }
        }
    }
}
