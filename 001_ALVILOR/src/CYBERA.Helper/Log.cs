/*
 * Appends text to three fixed files, one each for messages, errors and debug output. Each call
 * appends one line to a file named relative to the current working directory, creating the file
 * when it is absent, and returns 0.
 */
using System.IO;

namespace CYBERA.Helper
{
    public static class Log
    { 
        public static int Message(string message)
        {
            File.AppendAllLines("ALVILOR_Message.txt", new[] { message });
            return 0;
        }
        public static int Error(string errorMessage)
        {
            File.AppendAllLines("ALVILOR_Error.txt", new[] { errorMessage });
            return 0;
        }
        public static int Debug(string debugMessage)
        {
            File.AppendAllLines("ALVILOR_Debug.txt", new[] { debugMessage });
            return 0;
        }
    }
}
