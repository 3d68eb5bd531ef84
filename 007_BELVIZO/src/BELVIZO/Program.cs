/*
 * Runs a line-based request loop over standard input and output: each input line is Base64 text of
 * a UTF-8 request, which Interface.Process answers, and the answer is written back Base64-encoded
 * on its own line. A background read task lets the loop poll instead of block. The process exits
 * at end of input or after MaxIdle passes without a processed request.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CYBERA.Helper;
using CYBERA.EXE;
namespace BELVIZO
{
    public class Program
    {
        /// <summary>
        /// Set at type initialization, so the idle timeout also covers the wait for the first
        /// request.
        /// </summary>
        public static DateTime LastLive = DateTime.UtcNow;
        public static TimeSpan MaxIdle = new TimeSpan(0, 1, 0);
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                Console.InputEncoding = Encoding.UTF8;
                Console.OutputEncoding = Encoding.UTF8;

                var size = 20000;
                var buffer = new byte[size];
                var inStd = Console.OpenStandardInput(buffer.Length);
                Console.SetIn(new StreamReader(inStd, Console.InputEncoding, false, buffer.Length));
                size = 100000;
                buffer = new byte[size];
                var outStd = Console.OpenStandardOutput(buffer.Length);

                Initialize.Start();
                int sleep = 0;
                // One ReadLine is always outstanding. While it is unfinished the loop sees an
                // empty line, which decodes to an empty string and takes the idle branch.
                Task<string> reading = Task.Run(Console.In.ReadLine);
                while (true)
                {
                    string line = "";
                    if (reading.IsCompleted)
                    {
                        line = reading.Result;
                        reading = Task.Run(Console.In.ReadLine);
                    }
                    // A null line means standard input has reached end of stream.
                    if (line == null)
                    {
                        Exit();
                    }
                    string input = Base64Decode(line);
                    if (input != null && input != "")
                    {
                        string output = Base64Encode(Interface.Process(input));
                        Console.Out.WriteLine(output);
                        Console.Out.Flush();
                        sleep = 0;
                        LastLive = DateTime.UtcNow;
                    }
                    else
                    {
                        var idle = DateTime.UtcNow.Subtract(LastLive);
                        if (idle > MaxIdle)
                        {
                            Exit();
                        }
                        AdjustSleep(ref sleep);
                        Thread.Sleep(sleep);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a line that is not valid Base64, ends the loop; it is
                // logged and Main returns.
                Log.Error("Exception: " + ex.ToString());
            }
        }

        /// <summary>
        /// The backoff grows by 1 ms per idle pass and stops at 10, giving 1, 2, … 10, 10; a reply
        /// resets it to 0.
        /// </summary>
        public static void AdjustSleep(ref int sleep)
        {
            sleep = sleep + 1;
            if (sleep > 10)
            {
                sleep = 10;
            }
        }

        public static void Exit()
        {
            Initialize.Stop();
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
