/*
 * Serves line requests over UTF-8 standard input and output until idle too long. A background
 * ReadLine task is polled so the loop keeps time while waiting. Each non-empty line's reply is
 * written, flushed, and refreshes LastLive.
 */
using System;
using System.Threading.Tasks;

namespace TALNELIX
{
    public class Program
    {
        public static DateTime LastLive = DateTime.UtcNow;
        public static TimeSpan MaxIdle = new TimeSpan(0, 1, 0); //1 Minute

        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                Console.InputEncoding = System.Text.Encoding.UTF8;
                Console.OutputEncoding = System.Text.Encoding.UTF8;

                CYBERA.EXE.Initialize.Start();

                int sleep = 0;
                // Only one read is outstanding; another starts only after this one's result is
                // taken.
                Task<string> reading = Task.Run(Console.In.ReadLine);
                while(true)
                {
                    string line = "";
                    if(reading.IsCompleted)
                    {
                        // At end of input this is null, which counts as an idle pass, so the loop
                        // keeps polling until MaxIdle passes and Exit runs.
                        line = reading.Result;
                        reading = Task.Run(Console.In.ReadLine);
                    }
                    if(line != null && line != "")
                    {
                        string response = CYBERA.EXE.Interface.Process(line);
                        Console.Out.WriteLine(response);
                        Console.Out.Flush();

                        sleep = 0;

                        LastLive = System.DateTime.UtcNow;
                    }
                    else
                    {
                        var now = System.DateTime.UtcNow;
                        TimeSpan idle = now.Subtract(LastLive);

                        if(idle > MaxIdle)
                        {
                            Exit();
                        }

                        AdjustSleep(ref sleep);
                        // Sleeps only when no line was handled, so busy input is answered without
                        // delay.
                        System.Threading.Thread.Sleep(sleep);
                    }
                }
            }
            catch(Exception e)
            {
                CYBERA.Helper.Log.Error("Exception: " + e.ToString());
            }
        }

        public static void AdjustSleep(ref int sleep)
        {
            // Backs off one millisecond per idle pass: 0, 1, 2 … 10, then stays at 10 until a
            // handled line resets it to 0.
            sleep = sleep + 1;
            if (sleep > 10)
                sleep = 10;
        }

        public static void Exit()
        {
            // Stop runs before Environment.Exit, which ends the process at once.
            CYBERA.EXE.Initialize.Stop();
            Environment.Exit(0);
        }
    }
}
