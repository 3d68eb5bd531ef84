using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace CALRITIX
{
    /// <summary>
    /// Host loop: one Base64 line in, one Base64 line out, each decoded or encoded as UTF-8 around
    /// CYBERA.EXE.Interface.Process.
    /// </summary>
    public class Program
    {
        public static DateTime LastLive = DateTime.UtcNow;
        /// <summary>
        /// Idle limit of one minute, counted from the last processed request. Before the first
        /// request it counts from when the class was first used.
        /// </summary>
        public static TimeSpan MaxIdle = new TimeSpan(0, 1, 0);

        [STAThread]
        public static void Main(string[] args)
        {
            try
            {

                // START OF APP:

                // Set input and output class to UTF8 encoding (this is important, because everything must be exchanged as UTF8!)
                Console.InputEncoding = System.Text.Encoding.UTF8;
                Console.OutputEncoding = System.Text.Encoding.UTF8;

                byte[] inBuffer = new byte[20000];
                var inStream = Console.OpenStandardInput(inBuffer.Length);
                // false turns off BOM detection, so the declared UTF-8 always applies.
                var consoleInput = new StreamReader(inStream, Console.InputEncoding, false, inBuffer.Length); // UTF encoding here was the breakthrough! and make sure it is a stream with a readline function
                Console.SetIn(consoleInput);

                byte[] outBuffer = new byte[100000];
                var outStream = Console.OpenStandardOutput(outBuffer.Length);
                var consoleOutput = new StreamWriter(outStream, Console.OutputEncoding, outBuffer.Length);
                Console.SetOut(consoleOutput);

                // Initialize application
                CYBERA.EXE.Initialize.Start();

                int sleep = 0;
                // The background read lets the loop keep measuring idle time. Only one read is
                // pending at any moment.
                Task<string> reading = Task.Run(Console.In.ReadLine);

                while (true)
                {
                    // Read input from terminal (can be a copied line)
                    string input = "";
                    if (reading.IsCompleted)
                    {
                        input = reading.Result; // the line read in the background, then wait for the next one
                        reading = Task.Run(Console.In.ReadLine);
                    }
                    // ReadLine returns null only at end of stream. Exit ends the process, so the
                    // decode below never sees null.
                    if (input == null)
                    {
                        // Input closed: shutdown application
                        Exit();
                    }
                    // An empty line becomes "" and is treated as idle. Invalid Base64 throws a
                    // FormatException, which ends Main through the outer catch.
                    string decodedInput = Base64Decode(input);

                    if (decodedInput != null && decodedInput != "")
                    {

                        // Process line from input
                        string executionResult = CYBERA.EXE.Interface.Process(decodedInput);

                        // Get result and write to output
                        string encodedOutput = Base64Encode(executionResult);

                        Console.Out.WriteLine(encodedOutput);
                        // Flush is required because the 100000-byte writer does not flush on its
                        // own, and the caller waits for this line.
                        Console.Out.Flush();

                        sleep = 0;

                        // Reset timeout
                        LastLive = DateTime.UtcNow;
                    }
                    else
                    {
                        DateTime CurrentDateTime = DateTime.UtcNow;
                        TimeSpan timeDifference = CurrentDateTime.Subtract(LastLive);
                        // The idle limit is checked only on passes where no request was handled.
                        if (timeDifference > MaxIdle)
                        {
                            // Shutdown application
                            Exit();
                        }

                        // Adjust wait time depending on how long the app is in idle mode
                        AdjustSleep(ref sleep);

                        // Wait some time to save CPU values
                        System.Threading.Thread.Sleep(sleep);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from decoding or processing ends the application after it is
                // logged here.
                CYBERA.Helper.Log.Error("Exception: " + ex.ToString());
            }
            // END OF APP
        }

        public static void AdjustSleep(ref int sleep)
        {
            // Idle waits ramp from 1 ms up to a cap of 10 ms. The main loop resets the counter to
            // 0 after each request.
            sleep = sleep + 1;
            if (sleep > 10)
            {
                sleep = 10;
            }
        }

        public static void Exit()
        {
            // Do stuff before exit
            CYBERA.EXE.Initialize.Stop();

            // Exit application
            Environment.Exit(0);
        }

        /// <summary>
        /// Output is UTF-8 bytes in Base64, so the reply never contains a line break.
        /// </summary>
        private static string Base64Encode(string plainText)
        {
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        private static string Base64Decode(string base64EncodedData)
        {
            byte[] base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
