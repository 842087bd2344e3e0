// Stand-in for the host program's API (message box): tells the host's console instead of opening a
// window, and answers with the default (first) button, as a user pressing Enter, unless the host set
// the next answer.
using System;
using System.Windows.Forms;

namespace BosMon.Gui
{
    public static class BosMonMessageBox
    {
        /// <summary>The last text shown, for the host to inspect.</summary>
        public static string LastText { get; private set; }

        /// <summary>The answer the next Show gives, then cleared.</summary>
        public static DialogResult? NextAnswer { get; set; }

        public static DialogResult Show(string text)
        {
            return Show(text, string.Empty, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            LastText = text;
            Console.Error.WriteLine(caption + ": " + text);
            DialogResult answer = NextAnswer ?? DefaultAnswer(buttons);
            NextAnswer = null;
            return answer;
        }

        private static DialogResult DefaultAnswer(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.YesNo:
                case MessageBoxButtons.YesNoCancel:
                    return DialogResult.Yes;
                case MessageBoxButtons.RetryCancel:
                    return DialogResult.Retry;
                case MessageBoxButtons.AbortRetryIgnore:
                    return DialogResult.Abort;
                default:
                    return DialogResult.OK;
            }
        }
    }
}
