// Stand-in for the host program's API (list view): a ListView that can keep one item selected,
// stretch its last column and bracket updates.
using System;
using System.Windows.Forms;

namespace BosMon.Gui
{
    public class BosMonListView : ListView
    {
        private ListViewItem lastSelected;

        /// <summary>Keeps the last selected item selected when the selection would become empty.</summary>
        public bool ForbidEmptySelection { get; set; }

        /// <summary>Stretches the last column over the width the other columns leave.</summary>
        public bool AutoSizeLastColumn { get; set; }

        public bool DoubleClickActivation { get; set; }

        /// <summary>BeginUpdate now, EndUpdate when the result is disposed.</summary>
        public IDisposable BeginEndUpdateHelper()
        {
            BeginUpdate();
            return new UpdateScope(this);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedItems.Count > 0)
                lastSelected = SelectedItems[0];
            else if (ForbidEmptySelection && lastSelected != null && lastSelected.ListView == this)
            {
                // A click on another item first clears the selection: the last item is selected
                // again only when the selection is still empty after the click.
                if (IsHandleCreated)
                    BeginInvoke(new Action(() => { if (SelectedItems.Count == 0 && lastSelected.ListView == this) lastSelected.Selected = true; }));
                else
                    lastSelected.Selected = true;
                return;
            }
            base.OnSelectedIndexChanged(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (AutoSizeLastColumn && Columns.Count > 0)
            {
                int width = ClientSize.Width;
                for (int index = 0; index < Columns.Count - 1; ++index)
                    width -= Columns[index].Width;
                if (width > 0)
                    Columns[Columns.Count - 1].Width = width;
            }
        }

        private sealed class UpdateScope : IDisposable
        {
            private ListView listView;

            public UpdateScope(ListView listView)
            {
                this.listView = listView;
            }

            public void Dispose()
            {
                listView?.EndUpdate();
                listView = null;
            }
        }
    }
}
