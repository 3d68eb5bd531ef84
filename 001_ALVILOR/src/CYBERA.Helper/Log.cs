using System.IO;

namespace CYBERA.Helper
{
    public static class Log
    { 
        public static int Message(string message)
        {
            File.WriteAllText("ALVILOR_Message.txt", message);
            return 0;
        }
        public static int Error(string errorMessage)
        {
            File.WriteAllText("ALVILOR_Error.txt", errorMessage);
            return 0;
        }
        public static int Debug(string debugMessage)
        {
            File.WriteAllText("ALVILOR_Debug.txt", debugMessage);
            return 0;
        }
    }
}
