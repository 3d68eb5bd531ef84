using System.IO;

namespace CYBERA.Helper
{
    /// <summary>
    /// Static log class to write logs to files.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Write line to message log.
        /// </summary>
        /// <param name="message">Message to be written.</param>
        public static int Message(string message)
        {
            // The path is relative to the current working directory and the file is created on
            // first write. An I/O failure propagates to the caller, including out of the catch
            // blocks that log through here.
            File.AppendAllLines("DRAVERIO_Message.txt", new[] { message });
            // Always 0; the value carries no status.
            return 0;
        }

        /// <summary>
        /// Write line to error log.
        /// </summary>
        /// <param name="errorMessage">Message to be written.</param>
        public static int Error(string errorMessage)
        {
            File.AppendAllLines("DRAVERIO_Error.txt", new[] { errorMessage });
            return 0;
        }

        /// <summary>
        /// Write line to debug log.
        /// </summary>
        /// <param name="debugMessage">Message to be written.</param>
        public static int Debug(string debugMessage)
        {
            File.AppendAllLines("DRAVERIO_Debug.txt", new[] { debugMessage });
            return 0;
        }
    }
}
