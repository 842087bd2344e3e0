/*
 * Holds the account link for one configuration entry: it keeps an account id and reads or writes
 * it through the inherited configuration storage. When the configuration is read, a stored account
 * name that matches a known account takes priority, and its Id replaces the stored number. Writing
 * only ever stores the id. The account id is also listed among the integer settings with a default
 * of -1, so the base class knows about it.
 */
using System;

using BosMon.Data;
using BosMon.BosMonClasses;
using BosMon.Prefs;
using BosMon.UserManagement;

internal sealed class AccountEntry : BosMonConfiguration, ICloneable
{
    private readonly string _settingAccountName = StringTable.Get(-1719599820);
    private string _settingAccountId = StringTable.Get(-1719607721);
    /// <summary>
    /// Starts at -1, the same default that IntVariables declares for the id setting.
    /// </summary>
    private int _accountId = -1;

    protected string accountName = string.Empty;

    public AccountEntry()
    {
    }

    public AccountEntry(IBosMonConfigurationStorage store)
        : base(store)
    {
    }

    /// <summary>
    /// Copies only the account id, so a clone has no storage of its own and an empty accountName.
    /// </summary>
    protected AccountEntry(
        AccountEntry pref
        )
    {
        _accountId = pref._accountId;
    }


    public int GetAccountId()
    {
        return _accountId;
    }
    public void SetAccountId(int value)
    {
        _accountId = value;

        // Updates the field first, then passes the same value to storage through WriteIfNotNull.
        WriteIfNotNull(_settingAccountId, value);
    }

    public IAccountSettings GetAccountSettings()
    {
        var accounts = Host.GetAccessManager().Accounts;

        // Returns null when no account in the access manager's table has this id, for example
        // while the id is still -1.
        if (accounts.TryGetValue(_accountId, out IAccountSettings acc))
        {
            return acc;
        }

        return null;
    }


    protected override void PrepareConfiguration()
    {
        base.PrepareConfiguration();

        accountName = ReadString(_settingAccountName, string.Empty);
    }

    public override void ReadConfiguration()
    {
        base.ReadConfiguration();

        // A name loaded by PrepareConfiguration wins over the stored number, so an account found
        // by name keeps its current Id.
        if (!string.IsNullOrEmpty(accountName))
        {
            if (Host.GetAccessManager().Accounts.TryGetValue(accountName, out IAccountSettings acc))
            {
                _accountId = acc.Id;
                return;
            }
        }

        // Reached when the name is empty or matches no account; falls back to the stored id
        // setting.
        _accountId = ReadInteger(_settingAccountId);
    }

    public override void WriteConfiguration()
    {
        base.WriteConfiguration();

        Write(_settingAccountId, _accountId);
    }

    public override TKeyVal<int>[] IntVariables
    {
        get
        {
            TKeyVal<int>[] arr = new TKeyVal<int>[]
            {
                new TKeyVal<int>(_settingAccountId, -1)
            };

            return
                base.Merge(base.IntVariables, arr);
        }
    }


    public object Clone()
    {
        return new AccountEntry(
            this
            );
    }
}
