// Stand-in for the host program's API (filter list editor): shows the filters of a filter list;
// the Delete key removes the selected ones.
using System;
using System.Collections;
using System.Windows.Forms;
using TelegramFilter.Filter;

namespace TelegramFilter.Gui
{
    public class EditFilterListControl : UserControl
    {
        private readonly ListView listView = new ListView { Dock = DockStyle.Fill, View = View.List };
        private FilterList filterList;

        public EditFilterListControl()
        {
            Controls.Add(listView);
            listView.KeyDown += OnListKeyDown;
        }

        public event EventHandler FilterModified;

        public FilterList FilterList
        {
            get { return filterList; }
            set
            {
                filterList = value;
                listView.Items.Clear();
                if (value is IEnumerable filters)
                {
                    foreach (object filter in filters)
                        listView.Items.Add(filter.ToString());
                }
            }
        }

        private void OnListKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete || !(filterList is IList filters) || listView.SelectedIndices.Count == 0)
                return;
            for (int index = listView.SelectedIndices.Count - 1; index >= 0; --index)
                filters.RemoveAt(listView.SelectedIndices[index]);
            FilterList = filterList;
            FilterModified?.Invoke(this, EventArgs.Empty);
        }

        public bool GridLines
        {
            get { return listView.GridLines; }
            set { listView.GridLines = value; }
        }
    }
}
