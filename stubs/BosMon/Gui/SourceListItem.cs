// Stand-in for the host program's API (list item): a text shown in a list and the object it stands for.
namespace BosMon.Gui
{
    public class SourceListItem
    {
        private readonly string text;

        public SourceListItem(string text)
        {
            this.text = text;
        }

        public object Property { get; set; }

        public override string ToString()
        {
            return text;
        }
    }
}
