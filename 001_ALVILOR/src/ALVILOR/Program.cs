/*
 * Runs a request loop over standard input and output. Each input line is Base64 text whose UTF-8
 * payload goes to Interface.Process, and the reply goes back as one Base64 line. Console streams
 * are switched to UTF-8 with enlarged buffers before the Start hook runs. A single background
 * ReadLine task is polled, so the loop keeps checking idle time between requests. When standard
 * input ends, or no request arrives for longer than MaxIdle, Exit runs the Stop hook and ends the
 * process; an exception that escapes the loop is logged and Main returns.
 */
using CYBERA.Helper;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ALVILOR
{
    public class Program
    {
        /// <summary>
        /// Time of the last non-empty request. It starts at class initialization, so the first idle
        /// period counts from startup.
        /// </summary>
        public static DateTime LastLive = DateTime.UtcNow;
        /// <summary>
        /// One minute; going longer than this without a request ends the process.
        /// </summary>
        public static TimeSpan MaxIdle = new TimeSpan(0, 1, 0);
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                Console.InputEncoding = System.Text.Encoding.UTF8;
                Console.OutputEncoding = System.Text.Encoding.UTF8;

                // Set a large input buffer
                var inputBuffer = new byte[5000]; // Set to a larger value if needed
                var stdin = Console.OpenStandardInput(inputBuffer.Length);
                // With detectEncodingFromByteOrderMarks false, input is always decoded as UTF-8.
                System.IO.StreamReader reader = new System.IO.StreamReader(stdin, Console.InputEncoding, false, inputBuffer.Length);
                Console.SetIn(reader);

                // Set a large output buffer
                var outputBuffer = new byte[100000]; // Set to a larger value if needed
                var stdout = Console.OpenStandardOutput(outputBuffer.Length);
                System.IO.StreamWriter writer = new System.IO.StreamWriter(stdout, Console.OutputEncoding, outputBuffer.Length);
                // The 100000-byte writer buffer holds output until it is flushed, which is why
                // each reply is followed by Flush.
                Console.SetOut(writer);

                CYBERA.EXE.Initialize.Start();

                int sleep = 0;
                // Only one ReadLine is pending at a time, and the loop polls it instead of
                // blocking, so the idle check still runs while no line arrives.
                Task<string> reading = Task.Run(Console.In.ReadLine);
                while (true)
                {
                    string base64Input = "";
                    if (reading.IsCompleted)
                    {
                        // The task has completed here, so reading Result does not block; the next
                        // read starts at once.
                        base64Input = reading.Result; // Default input reading, in the background
                        reading = Task.Run(Console.In.ReadLine);
                    }
                    // ReadLine returns null at end of standard input, and that ends the process.
                    if (base64Input == null)
                    {
                        Exit();
                    }
                    // When no line was ready, the empty string decodes to "" and takes the idle
                    // branch. A line that is not valid Base64 throws, which leaves the loop
                    // through the catch below.
                    string input = Base64Decode(base64Input);

                    if (input != null && input != "")
                    {
                        string output = CYBERA.EXE.Interface.Process(input);
                        string base64Output = Base64Encode(output);
                        Console.Out.WriteLine(base64Output); // Direct output writing
                        Console.Out.Flush();
                        
                        // A served request resets both the poll delay and the idle clock.
                        sleep = 0;
                        LastLive = DateTime.UtcNow;
                    }
                    else
                    {
                        DateTime utcNow = DateTime.UtcNow;
                        TimeSpan timeout = utcNow.Subtract(LastLive);
                        if (timeout > MaxIdle)
                        {
                            Exit();
                        }

                        // The poll delay grows by 1 ms on each empty pass (1, 2, … 10 ms) and then
                        // stays at 10.
                        AdjustSleep(ref sleep);
                        Thread.Sleep(sleep);
                    }
                }
            }
            catch (Exception ex)
            {
                CYBERA.Helper.Log.Error("Exception: " + ex.ToString());
            }
        }
        public static void AdjustSleep(ref int sleep)
        {
            sleep++;
            if(sleep > 10)
            {
                sleep = 10;
            }
        }
        /// <summary>
        /// The Stop hook must run first, because Environment.Exit terminates the process
        /// immediately.
        /// </summary>
        public static void Exit()
        {
            CYBERA.EXE.Initialize.Stop();
            Environment.Exit(0);
        }
        private static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        private static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
