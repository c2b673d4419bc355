/*
 * Forwards text to a native speech library and reports whether its screen reader is running; Say
 * passes the forced and urgent flags unchanged and ignores the result.
 */
using System.Runtime.InteropServices;

namespace AlraTec
{
    public static class ScreenReaderOutput
    {
        [DllImport("SAAPI32.dll")]
        static extern bool SA_SayEx(string text, bool forced, bool urgent);

        [DllImport("SAAPI32.dll")]
        static extern bool SA_IsRunning();

        public static bool IsSARunning { get { return SA_IsRunning(); } }

        public static void Say(string text, bool forced = false, bool urgent = false)
        {
            SA_SayEx(text, forced, urgent);
        }
    }
}
