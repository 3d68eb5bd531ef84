/*
 * Appends each message as one line to a fixed file name, resolved against the current working
 * directory. There is one file per level, created if absent, and every method returns 0.
 */
using System.IO;

namespace CYBERA.Helper
{
    public static class Log
    {
        public static int Message(string message)
        {
            File.AppendAllLines("TALNELIX_Message.txt", new[] { message });

            return 0;
        }

        public static int Error(string errorMessage)
        {
            File.AppendAllLines("TALNELIX_Error.txt", new[] { errorMessage });

            return 0;
        }

        public static int Debug(string debugMessage)
        {
            File.AppendAllLines("TALNELIX_Debug.txt", new[] { debugMessage });

            return 0;
        }
    }
}
