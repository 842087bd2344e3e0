// Stand-in for the host program's API (user management): accounts, tags, path access and the
// device registration settings.
using System.Collections.Generic;
using System.Linq;

namespace BosMon.UserManagement
{
    public enum AccessResult
    {
        Success = 0,
        Granted = Success,
        Denied = 1
    }

    public sealed class AccessManager
    {
        private readonly List<IAccountTag> tags = new List<IAccountTag>();

        /// <summary>The access manager of the running host.</summary>
        public static AccessManager GetInstance()
        {
            return BosMon.Plugins.BosMonClasses.Host?.GetAccessManager();
        }

        public AccountCollection Accounts { get; } = new AccountCollection();

        public bool AllowDeviceRegistration { get; set; } = true;

        public bool PreventDeviceReregistration { get; set; }

        /// <summary>The password a device gives to register an account that has none yet; empty for any.</summary>
        public string DefaultRegistrationPassword { get; set; }

        public IAccountTag[] Tags
        {
            get
            {
                lock (tags)
                    return tags.ToArray();
            }
        }

        public IAccountTag GetOrAddTag(string name)
        {
            lock (tags)
            {
                var tag = tags.FirstOrDefault(t => t.Name == name);
                if (tag == null)
                    tags.Add(tag = new AccountTag(tags.Count + 1, name));
                return tag;
            }
        }

        /// <summary>Granted when the account exists and has no path prefixes, or one that starts the path.</summary>
        public AccessResult CheckPath(string userName, string path)
        {
            if (!Accounts.TryGetValue(userName, out Account account))
                return AccessResult.Denied;
            path = (path ?? string.Empty).TrimStart('/');
            if (account.AllowedPaths.Length == 0 || account.AllowedPaths.Any(p => path.StartsWith(p, System.StringComparison.Ordinal)))
                return AccessResult.Success;
            return AccessResult.Denied;
        }
    }
}
