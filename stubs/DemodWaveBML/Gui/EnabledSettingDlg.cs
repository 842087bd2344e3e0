// Stand-in for the host program's API (settings dialogs): a dialog that edits whether a feature is
// on; OK writes the choice back.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DemodWaveBML.Gui
{
    public class EnabledSettingDlg : Form
    {
        private readonly CheckBox enabledCheckBox = new CheckBox();
        private readonly Action<bool> setEnabled;

        public EnabledSettingDlg(string title, bool enabled, Action<bool> setEnabled)
        {
            this.setEnabled = setEnabled;
            Text = title;
            ClientSize = new Size(260, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            enabledCheckBox.Text = "Enabled";
            enabledCheckBox.Checked = enabled;
            enabledCheckBox.Location = new Point(12, 12);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(92, 45) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(173, 45) };
            ok.Click += (sender, e) => this.setEnabled(enabledCheckBox.Checked);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { enabledCheckBox, ok, cancel });
        }
    }
}
