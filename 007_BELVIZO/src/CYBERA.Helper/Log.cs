using System.IO;

namespace CYBERA.Helper
{
    public static class Log
    {
        public static int Message(string message)
        {
            File.WriteAllText("BELVIZO_Message.txt", message);
            return 0;
        }
        public static int Error(string errorMessage)
        {
            File.WriteAllText("BELVIZO_Error.txt", errorMessage);
            return 0;
        }
        public static int Debug(string debugMessage)
        {
            File.WriteAllText("BELVIZO_Debug.txt", debugMessage);
            return 0;
        }
    }
}
