// Stand-in for the host program's API (message box): a plain wrapper that shows Windows Forms'
// MessageBox with the given text, caption and buttons and returns the user's answer.
using System.Windows.Forms;

namespace BosMon.Gui
{
    public static class BosMonMessageBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons);
        }
    }
}
