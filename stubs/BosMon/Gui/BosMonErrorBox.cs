// Stand-in for the host program's API (error dialog): a plain wrapper that shows the error's message
// in Windows Forms' MessageBox and returns the user's answer.
using System;
using System.Windows.Forms;

namespace BosMon.Gui
{
    public static class BosMonErrorBox
    {
        public static DialogResult Show(Exception ex, string caption)
        {
            return MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static DialogResult Show(Exception ex)
        {
            return Show(ex, ex.GetType().Name);
        }

        public static DialogResult Show(string message)
        {
            return MessageBox.Show(message, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
