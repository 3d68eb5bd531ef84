/*
 * Runs a loop that answers one request per line of standard input: each line is base64 of UTF-8
 * request text, passed to Interface.Process, and the reply is written back base64-encoded on its
 * own line. A background task reads lines so the main loop can poll without blocking, sleeping 1
 * to 10 ms between empty passes. The process ends when input closes or when no reply has been
 * written for longer than MaxIdle, counted from LastLive.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using CYBERA.Helper;
using Newtonsoft.Json;
using System.Threading;
using System.Threading.Tasks;
using CYBERA.EXE;

namespace DRAVERIO
{
    public class Program
    {
        /// <summary>
        /// Time of the last reply, or of class initialisation before the first one; the idle check
        /// measures from it.
        /// </summary>
        public static DateTime LastLive = DateTime.UtcNow;
        /// <summary>
        /// One minute: hours, minutes, seconds.
        /// </summary>
        public static TimeSpan MaxIdle = new TimeSpan(0, 1, 0);
        /*
        * Solvers Processor
        * 
        * SYNCHRONOUS  / QUIET MODE
        * 
        */
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                Console.InputEncoding = Encoding.UTF8;
                Console.OutputEncoding = Encoding.UTF8;

                // Only the lengths of these arrays are used, as the buffer sizes of the replaced
                // stdin reader and stdout writer.
                int bufferInSize = 20000; // bufferInSize 20kb
                byte[] bufferIn = new byte[bufferInSize];
                Stream inputStream = Console.OpenStandardInput(bufferIn.Length);
                Console.SetIn(new StreamReader(inputStream, Console.InputEncoding, false, bufferIn.Length));
                int bufferOutSize = 100000; // bufferOutSize 100kb
                byte[] bufferOut = new byte[bufferOutSize];
                Stream outputStream = Console.OpenStandardOutput(bufferOut.Length);
                Console.SetOut(new StreamWriter(outputStream, Console.OutputEncoding, bufferOut.Length));


                Initialize.Start();
                int sleep = 0;
                // One read is pending at a time; when it completes, its line is taken and the next
                // read starts at once.
                Task<string> reading = Task.Run(Console.ReadLine);

                while (true)
                {
                    // Stays empty when no line is ready; Base64Decode("") gives "", so that pass
                    // goes to the idle branch.
                    string input = "";
                    if (reading.IsCompleted)
                    {
                        input = reading.Result;
                        reading = Task.Run(Console.ReadLine);
                    }
                    // ReadLine returns null at end of input, so closing stdin ends the process.
                    if (input == null)
                    {
                        Exit();
                    }

                    // Text that is not valid base64 throws FormatException, which the catch below
                    // logs, ending Main.
                    string inputDecoded = Base64Decode(input);

                    if (inputDecoded != null && inputDecoded != "")
                    {
                        string output = Interface.Process(inputDecoded);

                        string outputEncoded = Base64Encode(output);
                        Console.Out.WriteLine(outputEncoded);
                        // Flush is needed because the writer buffers up to 100000 bytes, and
                        // without it the reply would stay in the buffer.
                        Console.Out.Flush();
                        sleep = 0;
                        LastLive = DateTime.UtcNow;
                    }
                    else
                    {
                        DateTime Now = DateTime.UtcNow;
                        TimeSpan diff = Now.Subtract(LastLive);

                        if (diff > MaxIdle)
                        {
                            Exit();
                        }                        
                        // Across idle passes the sleep grows 1, 2, … up to 10 ms, and it drops
                        // back to 0 after each reply.
                        AdjustSleep(ref sleep);
                        Thread.Sleep(sleep);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Exception: " + e.ToString());
            }
        }

        /*
        * Adjust CPU usage.
        */
        public static void AdjustSleep(ref int sleep)
        {
            sleep += 1;
            if (sleep > 10)
            {
                sleep = 10;
            }
        }
        /*
        * Exit.
        */
        public static void Exit()
        {
            Initialize.Stop();
            // Environment.Exit does not return, so the loop never continues after Exit.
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
