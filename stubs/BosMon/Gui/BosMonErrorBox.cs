// Stand-in for the host program's API (error dialog): reports the error to the host's console instead of a window.
using System;
using System.Windows.Forms;

namespace BosMon.Gui
{
    public static class BosMonErrorBox
    {
        /// <summary>The last error shown, for the host to inspect.</summary>
        public static Exception LastError { get; private set; }

        public static DialogResult Show(Exception ex, string caption)
        {
            LastError = ex;
            Console.Error.WriteLine(caption + ": " + ex);
            return DialogResult.OK;
        }

        public static DialogResult Show(Exception ex)
        {
            return Show(ex, ex.GetType().Name);
        }

        public static DialogResult Show(string message)
        {
            LastError = new Exception(message);
            Console.Error.WriteLine(message);
            return DialogResult.OK;
        }
    }
}
