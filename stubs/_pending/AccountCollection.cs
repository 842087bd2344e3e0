// Stand-in for the host program's API (user management), pending: the smallest part AccountEntry
// needs; the web server stand-in owns this type and replaces this file at merge.
using System.Collections.Generic;
using System.Linq;

namespace BosMon.UserManagement
{
    /// <summary>The host's accounts, found by id or by user name.</summary>
    public class AccountCollection
    {
        private readonly List<IAccountSettings> accounts = new List<IAccountSettings>();

        public void Add(IAccountSettings account)
        {
            lock (accounts)
                accounts.Add(account);
        }

        public bool TryGetValue<T>(int id, out T account) where T : class, IAccountSettings
        {
            lock (accounts)
                account = accounts.OfType<T>().FirstOrDefault(a => a.Id == id);
            return account != null;
        }

        public bool TryGetValue<T>(string userName, out T account) where T : class, IAccountSettings
        {
            lock (accounts)
                account = accounts.OfType<T>().FirstOrDefault(a => a.UserName == userName);
            return account != null;
        }
    }
}
