/*
 * Provides Start and Stop hooks whose bodies are empty.
 */
namespace CYBERA.EXE
{
    public static class Initialize
    {
        public static void Start()
        {
        }
        public static void Stop()
        {
        }
    }
}
