// Stand-in for the host program's API (user management): the accounts, found by name or id.
using System.Collections.Generic;
using System.Linq;

namespace BosMon.UserManagement
{
    public sealed class AccountCollection
    {
        private readonly List<Account> accounts = new List<Account>();

        public Account Add(string userName, string password, IEnumerable<IAccountTag> qualifiers, IEnumerable<string> allowedPaths)
        {
            lock (accounts)
            {
                accounts.RemoveAll(a => a.UserName == userName);
                var account = new Account(accounts.Count == 0 ? 1 : accounts.Max(a => a.Id) + 1, userName, password, qualifiers, allowedPaths);
                accounts.Add(account);
                return account;
            }
        }

        public bool TryGetValue<T>(string userName, out T account) where T : class
        {
            lock (accounts)
                account = accounts.FirstOrDefault(a => a.UserName == userName) as T;
            return account != null;
        }

        public bool TryGetValue<T>(int id, out T account) where T : class
        {
            lock (accounts)
                account = accounts.FirstOrDefault(a => a.Id == id) as T;
            return account != null;
        }

        public IEnumerable<T> Get<T>() where T : class
        {
            lock (accounts)
                return accounts.OfType<T>().ToArray();
        }
    }
}
