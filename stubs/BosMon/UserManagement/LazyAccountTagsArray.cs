// Stand-in for the host program's API (user management): tags kept by id and looked up among the
// host's tags when first read.
using System.Linq;

namespace BosMon.UserManagement
{
    public sealed class LazyAccountTagsArray
    {
        private int[] ids;
        private IAccountTag[] values;

        public int[] Ids
        {
            get => values?.Select(t => t.Id).ToArray() ?? ids;
            set
            {
                ids = value;
                values = null;
            }
        }

        /// <summary>The tags; ids the host does not know (any longer) are left out.</summary>
        public IAccountTag[] Values
        {
            get
            {
                if (values == null && ids != null)
                {
                    var known = AccessManager.GetInstance()?.Tags;
                    if (known == null)
                        return new IAccountTag[0];
                    values = ids.Select(id => known.FirstOrDefault(t => t.Id == id)).Where(t => t != null).ToArray();
                }
                return values;
            }
            set
            {
                values = value;
                ids = null;
            }
        }
    }
}
