// Stand-in for the host program itself: its preferences dialog. It shows one tab per offered page,
// loads every page when it opens and saves every page on OK; a page that does not save keeps the
// dialog open on its tab.
using BosMon.Gui;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BosMon.Host
{
    public sealed class PreferencesDialog : Form
    {
        private readonly TabControl tabs = new TabControl();
        private readonly List<IPreferencesUserControl> pages = new List<IPreferencesUserControl>();

        public PreferencesDialog(StandInHost host)
        {
            Text = "Preferences";
            ClientSize = new Size(444, 420);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            tabs.Bounds = new Rectangle(4, 4, 436, 378);
            Controls.Add(tabs);
            foreach (var offered in host.PreferencesPages)
            {
                IPreferencesUserControl page = offered.Value();
                var tab = new TabPage(offered.Key);
                tab.Controls.Add((Control)page);
                tabs.TabPages.Add(tab);
                pages.Add(page);
            }
            var ok = new Button { Text = "OK", Name = "ok", Bounds = new Rectangle(284, 388, 75, 23) };
            var cancel = new Button { Text = "Cancel", Name = "cancel", Bounds = new Rectangle(365, 388, 75, 23), DialogResult = DialogResult.Cancel };
            ok.Click += (sender, e) => Save();
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
            Load += (sender, e) => pages.ForEach(page => page.LoadSettings());
        }

        private void Save()
        {
            for (int index = 0; index < pages.Count; index++)
            {
                if (!pages[index].SaveSettings())
                {
                    tabs.SelectedIndex = index;
                    return;
                }
            }
            DialogResult = DialogResult.OK;
        }
    }
}
