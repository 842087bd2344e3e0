/*
 * Fills the list with the access manager's accounts whose ids the list does not already use,
 * keeping the entry's own account, and preselects the entry's current account. OK is enabled only
 * while an item is selected, so the click handler has a selection to cast and write back as the
 * entry's id.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BosMon.BosMonClasses;
using BosMon.UserManagement;

/// <summary>
/// Picks the account of one entry of AccountListForm. Accounts whose ids are already used by the
/// list are not offered, except the entry's own. OK stores the picked account's id in the entry.
/// </summary>
internal sealed class AccountEditDialog : Form
{
    private readonly AccountEntry entry;

    public AccountEditDialog(AccountEntry entry, int[] usedIds)
    {
        InitializeComponent();
        this.entry = entry;
        foreach (IAccountSettings account in Host.GetAccessManager().Accounts.Get<IAccountSettings>())
        {
            // With usedIds {3, 5} and the entry on 5, account 5 is still offered and account 3 is
            // not.
            if (account.Id == entry.GetAccountId() || !usedIds.Contains(account.Id))
                lst_Accounts.Items.Add(account);
        }
        // If the current account is not in the list, nothing is selected and OK stays disabled. A
        // match fires SelectedIndexChanged, which enables OK.
        lst_Accounts.SelectedItem = lst_Accounts.Items.Cast<IAccountSettings>().FirstOrDefault(a => a.Id == entry.GetAccountId());
    }

    private void lst_Accounts_SelectedIndexChanged(object sender, EventArgs e)
    {
        btn_OK.Enabled = lst_Accounts.SelectedIndex >= 0;
    }

    private void btn_OK_Click(object sender, EventArgs e)
    {
        entry.SetAccountId(((IAccountSettings)lst_Accounts.SelectedItem).Id);
        DialogResult = DialogResult.OK;
        Close();
    }

    #region Designer

    private ListBox lst_Accounts;
    private Button btn_OK;
    private Button btn_Cancel;

    private void InitializeComponent()
    {
        lst_Accounts = new ListBox();
        btn_OK = new Button();
        btn_Cancel = new Button();
        SuspendLayout();
        lst_Accounts.DisplayMember = nameof(IAccountSettings.UserName);
        lst_Accounts.Location = new Point(8, 8);
        lst_Accounts.Name = nameof(lst_Accounts);
        lst_Accounts.Size = new Size(224, 186);
        lst_Accounts.TabIndex = 0;
        lst_Accounts.SelectedIndexChanged += lst_Accounts_SelectedIndexChanged;
        btn_OK.Enabled = false;
        btn_OK.Location = new Point(76, 202);
        btn_OK.Name = nameof(btn_OK);
        btn_OK.Size = new Size(75, 23);
        btn_OK.TabIndex = 1;
        btn_OK.Text = "OK";
        btn_OK.Click += btn_OK_Click;
        btn_Cancel.DialogResult = DialogResult.Cancel;
        btn_Cancel.Location = new Point(157, 202);
        btn_Cancel.Name = nameof(btn_Cancel);
        btn_Cancel.Size = new Size(75, 23);
        btn_Cancel.TabIndex = 2;
        btn_Cancel.Text = "Cancel";
        AcceptButton = btn_OK;
        CancelButton = btn_Cancel;
        ClientSize = new Size(240, 233);
        Controls.Add(lst_Accounts);
        Controls.Add(btn_OK);
        Controls.Add(btn_Cancel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Account";
        ResumeLayout(false);
    }

    #endregion
}
