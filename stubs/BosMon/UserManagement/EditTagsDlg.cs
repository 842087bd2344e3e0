// Stand-in for the host program's API (user management GUI): a plain dialog that picks tags among
// the host's tags.
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BosMon.UserManagement
{
    public class EditTagsDlg : Form
    {
        private readonly CheckedListBox list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public EditTagsDlg()
        {
            Text = "Tags";
            ClientSize = new Size(240, 260);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(list);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            list.Items.AddRange((AccessManager.GetInstance()?.Tags ?? new IAccountTag[0]).Cast<object>().ToArray());
        }

        /// <summary>The checked tags.</summary>
        public IAccountTag[] Tags
        {
            get => list.CheckedItems.Cast<IAccountTag>().ToArray();
            set
            {
                for (int i = 0; i < list.Items.Count; i++)
                    list.SetItemChecked(i, value != null && value.Contains((IAccountTag)list.Items[i]));
            }
        }
    }
}
