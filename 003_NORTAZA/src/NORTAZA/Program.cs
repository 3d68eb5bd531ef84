using CYBERA.EXE;
using CYBERA.Helper;
using System;
using System.Text;
using System.Threading.Tasks;

namespace NORTAZA
{
    public class Program
    {
        public static DateTime LastLive = DateTime.UtcNow;
        public static TimeSpan MaxIdle = new TimeSpan(0, 1, 0);

        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                Console.InputEncoding = System.Text.Encoding.UTF8;
                Console.OutputEncoding = System.Text.Encoding.UTF8;

                var stdinBuffer = new byte[20000];
                var stdin = Console.OpenStandardInput(stdinBuffer.Length);
                Console.SetIn(new System.IO.StreamReader(stdin, Console.InputEncoding, false, stdinBuffer.Length));

                var stdoutBuffer = new byte[100000];
                var stdout = Console.OpenStandardOutput(stdoutBuffer.Length);
                Console.SetOut(new System.IO.StreamWriter(stdout, Console.OutputEncoding, stdoutBuffer.Length));

                Initialize.Start();

                int sleep = 0;
                // ReadLine runs on a pool task so the loop can keep checking the idle timeout
                // instead of blocking.
                Task<string> reading = Task.Run(Console.In.ReadLine);
                while (true)
                {
                    string base64_msg_input = "";
                    if (reading.IsCompleted)
                    {
                        base64_msg_input = reading.Result;
                        // A new read starts only after the previous result is taken, so one read
                        // is pending at a time.
                        reading = Task.Run(Console.In.ReadLine);
                    }
                    // Null means standard input has closed.
                    if (base64_msg_input == null) { Program.Exit(); }
                    // An empty string decodes to empty; malformed Base64 throws and ends the loop
                    // through the catch.
                    string input = Base64Decode(base64_msg_input);

                    if (input != null && input != "")
                    {
                        string output = Interface.Process(input);
                        string base64_msg_output = Base64Encode(output);

                        Console.Out.WriteLine(base64_msg_output);
                        // The writer buffers up to 100000 bytes, so each reply is flushed for the
                        // peer to see it.
                        Console.Out.Flush();
                        sleep = 0;

                        Program.LastLive = DateTime.UtcNow;
                    }
                    else
                    {
                        // Empty lines also count as idle; after one minute without a message the
                        // process exits.
                        var idle = DateTime.UtcNow.Subtract(Program.LastLive);
                        if (idle > MaxIdle)
                        {
                            Program.Exit();
                        }

                        // The wait grows 1 ms per idle pass up to 10 ms and is reset to 0 after
                        // each message.
                        Program.AdjustSleep(ref sleep);
                        System.Threading.Thread.Sleep(sleep);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Exception: " + ex.ToString());
            }
        }

        public static void AdjustSleep(ref int sleep)
        {
            sleep = sleep + 1;
            if (sleep > 10) { sleep = 10; }
        }

        public static void Exit()
        {
            Initialize.Stop();
            System.Environment.Exit(0);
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
