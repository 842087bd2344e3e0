// Stand-in for the host program's API (user management GUI): a plain list of tags, and the
// connector that sets them and tells which were added or removed.
using System;
using System.Linq;
using System.Windows.Forms;

namespace BosMon.UserManagement
{
    public class TagsControl : ListBox
    {
    }

    public class TagsControlEventArgs : EventArgs
    {
        public TagsControlEventArgs(IAccountTag[] tags)
        {
            Tags = tags;
        }

        public IAccountTag[] Tags { get; }
    }

    public class TagsControlConnector
    {
        private readonly TagsControl control;

        public TagsControlConnector(TagsControl control)
        {
            this.control = control;
        }

        public event EventHandler<TagsControlEventArgs> TagsAdded;

        public event EventHandler<TagsControlEventArgs> TagsRemoved;

        public IAccountTag[] Tags
        {
            get => control.Items.Cast<IAccountTag>().ToArray();
            set
            {
                var old = Tags;
                var now = value ?? new IAccountTag[0];
                control.Items.Clear();
                control.Items.AddRange(now.Cast<object>().ToArray());
                var added = now.Except(old).ToArray();
                var removed = old.Except(now).ToArray();
                if (added.Length > 0)
                    TagsAdded?.Invoke(this, new TagsControlEventArgs(added));
                if (removed.Length > 0)
                    TagsRemoved?.Invoke(this, new TagsControlEventArgs(removed));
            }
        }
    }
}
