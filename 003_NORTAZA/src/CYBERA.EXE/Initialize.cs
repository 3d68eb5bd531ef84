using CYBERA.Helper;

namespace CYBERA.EXE
{
    public static class Initialize
    {
        #region Start-methods

        /// <summary>
        /// Runs once in Main before the first line is read.
        /// </summary>
        public static void Start()
        {
        }

        public static void Stop()
        {
        }

        #endregion Start-methods
    }
}
