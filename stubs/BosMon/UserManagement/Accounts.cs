// Stand-in for the host program's API (user management): the host's accounts and their tags.
using System.Collections.Generic;
using System.Linq;

namespace BosMon.UserManagement
{
    public interface IUserName
    {
        string LoginName { get; }
    }

    public interface IAccountTag
    {
        int Id { get; }

        string Name { get; }
    }

    public interface IAccountSettings
    {
        int Id { get; }

        string UserName { get; }

        string Password { get; set; }

        IAccountTag[] Qualifiers { get; }
    }

    public interface IDeviceAccountSettings
    {
        /// <summary>Set once a device was issued the account's password.</summary>
        bool PasswordLocked { get; set; }
    }

    public sealed class AccountTag : IAccountTag
    {
        public AccountTag(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        public override bool Equals(object obj) => obj is IAccountTag other && other.Id == Id;

        public override int GetHashCode() => Id;

        public override string ToString() => Name;
    }

    public sealed class Account : IAccountSettings, IDeviceAccountSettings, IUserName
    {
        public Account(int id, string userName, string password, IEnumerable<IAccountTag> qualifiers, IEnumerable<string> allowedPaths)
        {
            Id = id;
            UserName = userName;
            Password = password;
            Qualifiers = qualifiers?.ToArray() ?? new IAccountTag[0];
            AllowedPaths = allowedPaths?.Select(p => p.TrimStart('/')).ToArray() ?? new string[0];
        }

        public int Id { get; }

        public string UserName { get; }

        public string LoginName => UserName;

        public string Password { get; set; }

        public IAccountTag[] Qualifiers { get; }

        public bool PasswordLocked { get; set; }

        /// <summary>The path prefixes the account may reach; none means every path.</summary>
        public string[] AllowedPaths { get; }
    }
}
