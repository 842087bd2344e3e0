/*
 * Edits one PrefsActionSettings object in a fixed-size dialog. It covers who may use the action (a
 * list of account entries or a set of tags), the subject, description, template, details and
 * message texts, the enabled flag, the priority and a location. The constructor shrinks the dialog
 * and wires the tag connector so that each tag change rebuilds the preview of matching accounts.
 * Load copies the settings into the controls and then clears isChanged, because those assignments
 * fire the change handlers. On OK, IsCanSave runs first; the fields are written back only when
 * isChanged is set. Account entries travel between load, the edit dialogs and save inside each
 * list item's Tag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BosMon.BosMonClasses;
using BosMon.Data.Location;
using BosMon.Gui;
using BosMon.UserManagement;

internal sealed partial class AccountListForm : Form
{
    /// <summary>
    /// The settings object passed in by the caller; only bwOK_Click writes to it.
    /// </summary>
    private PrefsActionSettings settings;
    /// <summary>
    /// Set by every edit handler and read only in bwOK_Click; if it is false, OK closes without
    /// writing anything.
    /// </summary>
    private bool isChanged = false;
    /// <summary>
    /// This flag is static, so once the key combination sets it, it stays set for every later
    /// instance of this dialog in the process. AccountListForm_Load then opens those dialogs
    /// expanded, and bwOK_Click writes the flag through SetAutoSave.
    /// </summary>
    private static bool hiddenModeEnabled = false;    
    /// <summary>
    /// Wraps tagsControl; its Tags property is the tag set that is both shown and saved.
    /// </summary>
    private TagsControlConnector tagsConnector;

    public AccountListForm(ActionExecutor client, PrefsActionSettings settings)
    {
        InitializeComponent();

        // A hidden label's position serves as the client size. For example, lbl_CollapsedSize at
        // (497, 379) gives a 497×379 area, which cuts off the text boxes placed from x 498 onward.
        ClientSize = new Size(lbl_CollapsedSize.Location.X, lbl_CollapsedSize.Location.Y);

        this.settings = settings;

        tagsConnector = new TagsControlConnector(tagsControl);
        tagsConnector.TagsAdded += HandleTagsChanged;
        tagsConnector.TagsRemoved += HandleTagsChanged;

        // Both access panels share one spot; the two mode radio buttons toggle which one is
        // visible.
        pnl_Tags.Location = pnl_Scopes.Location;
    }

    /// <summary>
    /// Tag additions and removals both rebuild the preview list and mark the dialog changed.
    /// </summary>
    private void HandleTagsChanged(object sender, TagsControlEventArgs e)
    {
        UpdateAccountListView();
        isChanged = true;
    }

    #region UI

    private void UpdateAccountListView()
    {
        var accountManager = Host.GetAccessManager();
        var tags = tagsConnector.Tags;
        using (lst_TagAccounts.BeginEndUpdateHelper())
        {
            lst_TagAccounts.Items.Clear();

            // With null or no tags, the preview stays empty.
            if (tags != null && tags.Length > 0)
            {
                // An account is listed once if any of its qualifiers equals any selected tag. For
                // example, tags {A, B} and qualifiers {B, C} gives a match.
                foreach (var accountSettings in accountManager.Accounts
                    .Get<IAccountSettings>().Where(a => a.Qualifiers.Any(t => tags.Contains(t))))
                {
                    var item = new ListViewItem(new[] { accountSettings.UserName });
                    lst_TagAccounts.Items.Add(item);
                }
            }
        }        
    }

    /// <summary>
    /// This fills lst_Scopes from the stored entries. Each item keeps its AccountEntry in Tag,
    /// which SaveScopes and GetUsedIndexes read back. Entries whose GetAccountSettings() returns
    /// null are not shown, so they are dropped on the next save.
    /// </summary>
    private void UpdateUiInfo()
    {
        using (lst_TagAccounts.BeginEndUpdateHelper())
        {
            lst_Scopes.Items.Clear();

            // A null list from GetAccounts leaves lst_Scopes empty.
            if (settings.GetAccounts() != null)
            {
                foreach (AccountEntry scope in settings.GetAccounts())
                {
                    var accSettings = scope.GetAccountSettings();

                    if (accSettings != null)
                    {
                        ListViewItem item = new ListViewItem(new[] { accSettings.UserName });
                        item.Tag = scope;
                        lst_Scopes.Items.Add(item);
                    }
                }
            }
        }
    }

    private void SaveScopes()
    {
        // An empty list is stored as null rather than as an empty array.
        if (lst_Scopes.Items.Count > 0)
            settings.SetAccounts(lst_Scopes.Items.Cast<ListViewItem>().Select(a => (AccountEntry)a.Tag).ToArray());
        else
            settings.SetAccounts(null);
    }

    private bool IsCanSave()
    {
        // && binds tighter than ||, so this reads as (account mode with no entries) or (tag mode
        // with no tags).
        if (rb_Accounts.Checked && (lst_Scopes.Items.Count == 0) || rb_Tags.Checked && (tagsControl.Items.Count == 0))
        {
            var result = BosMonMessageBox.Show("Аккаунт не имеет условий допуска к данному адресу, но вы можете определить их здесь. Продолжить?",
                "Условия допуска", MessageBoxButtons.YesNoCancel);

            if (result != DialogResult.No) return false;
        }
        return true;
    }

    /// <summary>
    /// Collects the ids of the entries already listed; each edit dialog receives them, including
    /// the id of the entry being edited.
    /// </summary>
    private int[] GetUsedIndexes()
    {
        return lst_Scopes.Items.Cast<ListViewItem>().Select(a => ((AccountEntry)a.Tag).GetAccountId()).ToArray();
    }

    private void SaveQualifiersToAddress()
    {
        settings.SetAccountTags(tagsConnector.Tags);
    }

    #endregion

    #region Region UI handlers

    private void btn_AddScope_Click(object sender, EventArgs eArgs)
    {
        // A fresh entry is filled in by the dialog; any result other than Cancel adds it.
        var scope = new AccountEntry();
        using AccountEditDialog editScopeForm = new AccountEditDialog(scope, GetUsedIndexes());

        if (editScopeForm.ShowDialog() != DialogResult.Cancel)
        {
            var item = new ListViewItem(new[] { scope.GetAccountSettings().UserName });
            item.Tag = scope;
            lst_Scopes.Items.Add(item);
            isChanged = true;
        }
    }

    private void btn_EditScope_Click(object sender, EventArgs eArgs)
    {
        // The selection handler enables this button only when exactly one item is selected.
        var item = lst_Scopes.SelectedItems[0];
        // The dialog edits the entry held in Tag in place, so only the visible name needs
        // refreshing.
        var scope = (AccountEntry)item.Tag;
        using AccountEditDialog editScopeForm = new AccountEditDialog(scope, GetUsedIndexes());

        if (editScopeForm.ShowDialog() == DialogResult.OK)
        {
            item.SubItems[0].Text = scope.GetAccountSettings().UserName;
            isChanged = true;
        }
    }

    private void btn_DelScope_Click(object sender, EventArgs eArgs)
    {
        // Only a Yes answer removes the selected entries.
        if (BosMonMessageBox.Show("Вы действительно хотите удалить условия доступа для выбанного пользователя?",
            "Удаление условий доступа", MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
        {
            foreach (ListViewItem item in lst_Scopes.SelectedItems)
            {
                lst_Scopes.Items.Remove(item);
                isChanged = true;
            }
        }
    }

    private void lst_Scopes_SelectedIndexChanged(object sender, EventArgs e)
    {
        // With no selection, edit and delete are disabled; with one, both are enabled; with
        // several, only delete is enabled.
        if (lst_Scopes.SelectedItems.Count == 0)
        {
            btn_DelScope.Enabled = btn_EditScope.Enabled = false;
        }
        else if (lst_Scopes.SelectedItems.Count == 1)
        {
            btn_DelScope.Enabled = btn_EditScope.Enabled = true;
        }
        else if (lst_Scopes.SelectedItems.Count > 1)
        {
            btn_DelScope.Enabled = true;
            btn_EditScope.Enabled = false;
        }
    }

    private void btn_Cancel_Click(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void lst_Scopes_DoubleClick(object sender, EventArgs e)
    {
        if (lst_Scopes.SelectedItems.Count == 1)
        {
            var item = lst_Scopes.SelectedItems[0];
            var scope = (AccountEntry)item.Tag;
            using AccountEditDialog editScopeForm = new AccountEditDialog(scope, GetUsedIndexes());

            if (editScopeForm.ShowDialog() == DialogResult.OK)
            {
                item.SubItems[0].Text = scope.GetAccountSettings().UserName;
                isChanged = true;
            }

        }
    }

    /// <summary>
    /// The check box turns the whole access group on or off; the priority panel and the text boxes
    /// stay usable either way.
    /// </summary>
    private void chkbox_Enabled_CheckedChanged_1(object sender, EventArgs e)
    {
        pnl_Settings.Enabled = chkbox_Enabled.Checked;
        isChanged = true;
    }

    private void txtArea_TextChanged(object sender, EventArgs e)
    {
        isChanged = true;
    }

    private void btn_Expand_Click(object sender, EventArgs e)
    {
        Size = new Size(lbl_ExpandedSize.Location.X, lbl_ExpandedSize.Location.Y);
        btn_Expand.Visible = false;
    }

    /// <summary>
    /// The warning does not keep focus here. The same text is parsed again in bwOK_Click.
    /// </summary>
    private void txtbox_Slej_Leave(object sender, EventArgs e)
    {
        try
        {
            // A null result and an exception both fall through to the warning.
            if (BosMon.Data.Location.Location.FromString(txtbox_Slej.Text) != null) return;
        }
        catch (Exception)
        {
        }
        
        BosMonMessageBox.Show("Слежение не может быть запущено: недопустимый формат адреса. Адресат слежения должен иметь формат группового адреса или адреса устройства, например: «1/2/3» или «1.1.4».");
    }

    #endregion

    /// <summary>
    /// Owns the tooltip and the timer, which Dispose releases.
    /// </summary>
    private IContainer components;

    private void txtbox_Slej_TextChanged(object sender, EventArgs e)
    {
        isChanged = true;
    }

    private void radioButton1_CheckedChanged(object sender, EventArgs e)
    {
        isChanged = true;
        txtbox_Slej.Enabled = false;
    }

    /// <summary>
    /// Of the three priority buttons, only this one enables the location box.
    /// </summary>
    private void radioButton3_CheckedChanged(object sender, EventArgs e)
    {
        isChanged = true;
        txtbox_Slej.Enabled = true;
    }

    private void radioButton4_CheckedChanged(object sender, EventArgs e)
    {
        isChanged = true;
        txtbox_Slej.Enabled = false;
    }

    private void changeQualifierButton_Click(object sender, EventArgs e)
    {
        // The edit dialog starts with the current tags; they replace the connector's tags only on
        // OK.
        using var editTagsDlg = new EditTagsDlg { Tags = tagsConnector.Tags };
        if (editTagsDlg.ShowDialog() == DialogResult.OK)
        {
            // Assigning the tags goes through the connector, so its change events refresh the
            // preview, as in UpdateAddrQualifier.
            tagsConnector.Tags = editTagsDlg.Tags;
            isChanged = true;
        }
    }

    private void bwOK_Click(object sender, EventArgs e)
    {
        if(IsCanSave())
        {
            // When nothing was changed, the settings are left untouched, but the dialog still
            // closes with OK below.
            if (isChanged)
            {
                SaveScopes();

                settings.SetAutoSave(hiddenModeEnabled);
                settings.SetSubject(txtbox_Name.Text);
                settings.SetDescription(txtbox_Descr.Text);
                settings.SetMessageTemplate(txtbox_Template.Text);
                settings.SetDetails(txtbox_Details.Text);
                settings.SetMessageText(txtbox_Text.Text);
                settings.Enabled = chkbox_Enabled.Checked;

                SaveQualifiersToAddress();

                // Tag mode stores Tags. Account mode stores Manual, and AccountListForm_Load treats
                // Manual as account mode.
                settings.SetActivationMode(rb_Tags.Checked ? PrefsActionSettings.ActivationMode.Tags : PrefsActionSettings.ActivationMode.Manual);

                // The designer checks radioButton4, and a radio group cannot be left with nothing
                // checked, so one of these branches runs.
                if (radioButton4.Checked) settings.SetPriority(PrefsActionSettings.AlarmPriority.details1);
                else if (radioButton3.Checked) settings.SetPriority(PrefsActionSettings.AlarmPriority.level);
                else if (radioButton1.Checked) settings.SetPriority(PrefsActionSettings.AlarmPriority.short_form_receiving);

                // A non-empty address is parsed again here; one that throws is stored as no
                // location, as one that parses to null is (txtbox_Slej_Leave warned of both).
                if (txtbox_Slej.Text.Length > 0)
                {
                    try { settings.SetLocation(BosMon.Data.Location.Location.FromString(txtbox_Slej.Text)); }
                    catch (Exception) { settings.SetLocation(null); }
                }
                else settings.SetLocation(null);

                // Cleared so that a second OK does not write again.
                isChanged = false;
            }

            DialogResult = DialogResult.OK;
            Close();
        }
    }

    private void rb_Accounts_CheckedChanged(object sender, EventArgs e)
    {
        // The account panel is shown only in account mode.
        pnl_Scopes.Visible = rb_Accounts.Checked;
        
        isChanged = true;

    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void AccountListForm_Load(object sender, EventArgs e)
    {
        // The list and tags are loaded first. Their handlers, like the assignments below, may set
        // isChanged, which is cleared at the end.
        UpdateUiInfo();
        UpdateAddrQualifier();

        // The hidden flag lives for the whole process, so it applies to each dialog opened after
        // the key combination was pressed.
        if (hiddenModeEnabled)
            ClientSize = new Size(lbl_ExpandedSize.Location.X, lbl_ExpandedSize.Location.Y);

        chkbox_Enabled.Checked = settings.Enabled;
        txtbox_Name.Text = settings.GetSubject();
        txtbox_Descr.Text = settings.Description;
        txtbox_Template.Text = settings.GetMessageTemplate();
        txtbox_Details.Text = settings.GetDetails();
        txtbox_Text.Text = settings.GetMessageText();

        // Written in the "o" format; bwOK_Click turns the text back into a location with
        // FromString.
        if (settings.GetLocation() != null)
            txtbox_Slej.Text = settings.GetLocation().ToString("o");
        // A priority outside these three cases leaves the designer default, radioButton4.
        switch (settings.GetPriority())
        {
            case PrefsActionSettings.AlarmPriority.level:
                radioButton3.Checked = true;
                break;
            case PrefsActionSettings.AlarmPriority.details1:
                radioButton4.Checked = true;
                break;
            case PrefsActionSettings.AlarmPriority.short_form_receiving:
                radioButton1.Checked = true;
                break;
        }
        // Any mode other than Manual opens the dialog in tag mode.
        if (settings.GetActivationMode() == PrefsActionSettings.ActivationMode.Manual)
        {
            rb_Accounts.Checked = true;
        }
        else
        {
            rb_Tags.Checked = true;
        }

        isChanged = false;
    }

    /// <summary>
    /// KeyPreview is on in the designer, so this form sees Ctrl+Alt+E before the focused control
    /// does.
    /// </summary>
    private void AccountListForm_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Control && e.Alt && e.KeyCode == Keys.E)
        {
            MessageBox.Show("Скрытая возможность - редактор адресов. Создает список адресов, случайно разбросанных по модели, на которые не привязан ни один источник. Может использоваться для заведомо ложного зашумления канала связи. Используйте на свой страх и риск.");
            // The open dialog is not resized; the flag is read by later Load calls and saved on
            // OK.
            hiddenModeEnabled = true;
        }    
    }

    #region Qualifier Tags on Addr

    /// <summary>
    /// Shows the action's tags; the connector's change events then fill the preview list.
    /// </summary>
    private void UpdateAddrQualifier()
    {
        tagsConnector.Tags = settings.GetAccountTags();
    }

    private void rb_Tags_CheckedChanged(object sender, EventArgs e)
    {
        // Shows the tag panel only in tag mode; the matching account handler hides the other
        // panel.
        pnl_Tags.Visible = rb_Tags.Checked;
        isChanged = true;
    }

    #endregion

    #region Designer

    private Button bwOK;
    private Button btn_Cancel;
    private GroupBox grp_Access;
    private BosMonListView lst_Scopes;
    private Button btn_DelScope;
    private Button btn_AddScope;
    private Button btn_EditScope;
    private ColumnHeader col_ScopeUser;
    private CheckBox chkbox_Enabled;
    private Panel pnl_Settings;
    private ToolTip toolTip;
    private Button btn_Expand;
    private Timer timer;
    private TextBox txtbox_Details;
    private TextBox txtbox_Name;
    private TextBox txtbox_Text;
    private Label lbl_Name;
    private Label lbl_Details;
    private Label lbl_Text;
    private Label lbl_Template;
    private TextBox txtbox_Template;
    private Label lbl_Descr;
    private TextBox txtbox_Descr;
    private TextBox txtbox_Slej;
    private Label lbl_Priority;
    private RadioButton radioButton1;
    private RadioButton radioButton3;
    private Panel pnl_Priority;
    private RadioButton radioButton4;
    private Label lbl_CollapsedSize;
    private Label lbl_ExpandedSize;
    private Panel pnl_Scopes;
    private Label lbl_Mode;
    private RadioButton rb_Accounts;
    private RadioButton rb_Tags;
    private Panel pnl_Tags;
    private TagsControl tagsControl;
    private Button btn_EditTags;
    private BosMonListView lst_TagAccounts;
    private ColumnHeader col_TagAccountUser;

    /// <summary>
    /// Builds and positions the controls. Text and names come from StringTable.ie. The two size
    /// labels are invisible and used only for their locations. The 672×540 client size set here is
    /// replaced in the constructor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        bwOK = new Button();
        btn_Cancel = new Button();
        grp_Access = new GroupBox();
        pnl_Tags = new Panel();
        lst_TagAccounts = new BosMonListView();
        col_TagAccountUser = new ColumnHeader();
        btn_EditTags = new Button();
        tagsControl = new TagsControl();
        pnl_Scopes = new Panel();
        lst_Scopes = new BosMonListView();
        col_ScopeUser = new ColumnHeader();
        btn_DelScope = new Button();
        btn_EditScope = new Button();
        btn_AddScope = new Button();
        lbl_Mode = new Label();
        rb_Accounts = new RadioButton();
        rb_Tags = new RadioButton();
        chkbox_Enabled = new CheckBox();
        pnl_Settings = new Panel();
        toolTip = new ToolTip(components);
        btn_Expand = new Button();
        timer = new Timer(components);
        txtbox_Details = new TextBox();
        txtbox_Name = new TextBox();
        txtbox_Text = new TextBox();
        lbl_Name = new Label();
        lbl_Details = new Label();
        lbl_Text = new Label();
        lbl_Template = new Label();
        txtbox_Template = new TextBox();
        lbl_Descr = new Label();
        txtbox_Descr = new TextBox();
        txtbox_Slej = new TextBox();
        lbl_Priority = new Label();
        radioButton1 = new RadioButton();
        radioButton3 = new RadioButton();
        pnl_Priority = new Panel();
        radioButton4 = new RadioButton();
        lbl_CollapsedSize = new Label();
        lbl_ExpandedSize = new Label();
        grp_Access.SuspendLayout();
        pnl_Tags.SuspendLayout();
        pnl_Scopes.SuspendLayout();
        pnl_Settings.SuspendLayout();
        pnl_Priority.SuspendLayout();
        SuspendLayout();
        // 
        // bwOK
        // 
        bwOK.Location = new Point(332, 353);
        bwOK.Name = StringTable.ie(-1719600514);
        bwOK.Size = new Size(75, 23);
        bwOK.TabIndex = 13;
        bwOK.Text = StringTable.ie(-1719600566);
        bwOK.UseVisualStyleBackColor = true;
        bwOK.Click += bwOK_Click;
        // 
        // btn_Cancel
        // 
        btn_Cancel.DialogResult = DialogResult.Cancel;
        btn_Cancel.Location = new Point(413, 353);
        btn_Cancel.Name = StringTable.ie(-1719600610);
        btn_Cancel.Size = new Size(75, 23);
        btn_Cancel.TabIndex = 14;
        btn_Cancel.Text = StringTable.ie(-1719600530);
        btn_Cancel.UseVisualStyleBackColor = true;
        btn_Cancel.Click += btn_Cancel_Click;
        // 
        // grp_Access
        // 
        grp_Access.Controls.Add(pnl_Tags);
        grp_Access.Controls.Add(pnl_Scopes);
        grp_Access.Controls.Add(lbl_Mode);
        grp_Access.Controls.Add(rb_Accounts);
        grp_Access.Controls.Add(rb_Tags);
        grp_Access.Location = new Point(4, 4);
        grp_Access.Name = StringTable.ie(-1719602870);
        grp_Access.Size = new Size(308, 320);
        grp_Access.TabIndex = 5;
        grp_Access.TabStop = false;
        grp_Access.Text = StringTable.ie(-1719600159);
        // 
        // pnl_Tags
        // 
        pnl_Tags.Controls.Add(lst_TagAccounts);
        pnl_Tags.Controls.Add(btn_EditTags);
        pnl_Tags.Controls.Add(tagsControl);
        pnl_Tags.Location = new Point(260, 17);
        pnl_Tags.Name = StringTable.ie(-1719600143);
        pnl_Tags.Size = new Size(307, 272);
        pnl_Tags.TabIndex = 33;
        pnl_Tags.Visible = false;
        // 
        // lst_TagAccounts
        // 
        lst_TagAccounts.AutoSizeLastColumn = true;
        lst_TagAccounts.Columns.AddRange(new ColumnHeader[] { col_TagAccountUser });
        lst_TagAccounts.DoubleClickActivation = false;
        lst_TagAccounts.ForbidEmptySelection = true;
        lst_TagAccounts.FullRowSelect = true;
        lst_TagAccounts.Location = new Point(0, 86);
        lst_TagAccounts.Name = StringTable.ie(-1719600191);
        lst_TagAccounts.Size = new Size(307, 186);
        lst_TagAccounts.TabIndex = 10;
        lst_TagAccounts.UseCompatibleStateImageBehavior = false;
        lst_TagAccounts.View = View.Details;
        // 
        // col_TagAccountUser
        // 
        col_TagAccountUser.Text = StringTable.ie(-1719606228);
        col_TagAccountUser.Width = 301;
        // 
        // btn_EditTags
        // 
        btn_EditTags.Location = new Point(232, 57);
        btn_EditTags.Name = StringTable.ie(-1719606215);
        btn_EditTags.Size = new Size(75, 23);
        btn_EditTags.TabIndex = 2;
        btn_EditTags.Text = StringTable.ie(-1719599470);
        btn_EditTags.UseVisualStyleBackColor = true;
        btn_EditTags.Click += changeQualifierButton_Click;
        // 
        // tagsControl
        // 
        tagsControl.BorderStyle = BorderStyle.FixedSingle;
        tagsControl.Location = new Point(0, 0);
        tagsControl.Name = StringTable.ie(-1719606257);
        tagsControl.Size = new Size(307, 51);
        tagsControl.TabIndex = 1;
        // 
        // pnl_Scopes
        // 
        pnl_Scopes.Controls.Add(lst_Scopes);
        pnl_Scopes.Controls.Add(btn_DelScope);
        pnl_Scopes.Controls.Add(btn_EditScope);
        pnl_Scopes.Controls.Add(btn_AddScope);
        pnl_Scopes.Location = new Point(0, 42);
        pnl_Scopes.Name = StringTable.ie(-1719606243);
        pnl_Scopes.Size = new Size(307, 272);
        pnl_Scopes.TabIndex = 36;
        pnl_Scopes.Visible = false;
        // 
        // lst_Scopes
        // 
        lst_Scopes.AutoSizeLastColumn = true;
        lst_Scopes.Columns.AddRange(new ColumnHeader[] { col_ScopeUser });
        lst_Scopes.DoubleClickActivation = false;
        lst_Scopes.ForbidEmptySelection = true;
        lst_Scopes.FullRowSelect = true;
        lst_Scopes.Location = new Point(3, 3);
        lst_Scopes.Name = StringTable.ie(-1719606164);
        lst_Scopes.Size = new Size(301, 237);
        lst_Scopes.TabIndex = 6;
        lst_Scopes.UseCompatibleStateImageBehavior = false;
        lst_Scopes.View = View.Details;
        lst_Scopes.SelectedIndexChanged += lst_Scopes_SelectedIndexChanged;
        lst_Scopes.DoubleClick += lst_Scopes_DoubleClick;
        // 
        // col_ScopeUser
        // 
        col_ScopeUser.Text = StringTable.ie(-1719606228);
        col_ScopeUser.Width = 295;
        // 
        // btn_DelScope
        // 
        btn_DelScope.Location = new Point(229, 246);
        btn_DelScope.Name = StringTable.ie(-1719606153);
        btn_DelScope.Size = new Size(75, 23);
        btn_DelScope.TabIndex = 9;
        btn_DelScope.Text = StringTable.ie(-1719606206);
        btn_DelScope.UseVisualStyleBackColor = true;
        btn_DelScope.Click += btn_DelScope_Click;
        // 
        // btn_EditScope
        // 
        btn_EditScope.Location = new Point(148, 246);
        btn_EditScope.Name = StringTable.ie(-1719606191);
        btn_EditScope.Size = new Size(75, 23);
        btn_EditScope.TabIndex = 8;
        btn_EditScope.Text = StringTable.ie(-1719599470);
        btn_EditScope.UseVisualStyleBackColor = true;
        btn_EditScope.Click += btn_EditScope_Click;
        // 
        // btn_AddScope
        // 
        btn_AddScope.Location = new Point(67, 246);
        btn_AddScope.Name = StringTable.ie(-1719606109);
        btn_AddScope.Size = new Size(75, 23);
        btn_AddScope.TabIndex = 7;
        btn_AddScope.Text = StringTable.ie(-1719606082);
        btn_AddScope.UseVisualStyleBackColor = true;
        btn_AddScope.Click += btn_AddScope_Click;
        // 
        // lbl_Mode
        // 
        lbl_Mode.AutoSize = true;
        lbl_Mode.Location = new Point(8, 19);
        lbl_Mode.Name = StringTable.ie(-1719606142);
        lbl_Mode.Size = new Size(84, 15);
        lbl_Mode.TabIndex = 35;
        lbl_Mode.Text = StringTable.ie(-1719606115);
        // 
        // rb_Accounts
        // 
        rb_Accounts.AutoSize = true;
        rb_Accounts.Location = new Point(179, 16);
        rb_Accounts.Name = StringTable.ie(-1719606041);
        rb_Accounts.Size = new Size(70, 19);
        rb_Accounts.TabIndex = 34;
        rb_Accounts.TabStop = true;
        rb_Accounts.Text = StringTable.ie(-1719606025);
        rb_Accounts.UseVisualStyleBackColor = true;
        rb_Accounts.CheckedChanged += rb_Accounts_CheckedChanged;
        // 
        // rb_Tags
        // 
        rb_Tags.AutoSize = true;
        rb_Tags.Location = new Point(98, 16);
        rb_Tags.Name = StringTable.ie(-1719606079);
        rb_Tags.Size = new Size(75, 19);
        rb_Tags.TabIndex = 33;
        rb_Tags.TabStop = true;
        rb_Tags.Text = StringTable.ie(-1719606062);
        rb_Tags.UseVisualStyleBackColor = true;
        rb_Tags.CheckedChanged += rb_Tags_CheckedChanged;
        // 
        // chkbox_Enabled
        // 
        chkbox_Enabled.AutoSize = true;
        chkbox_Enabled.Location = new Point(4, 1);
        chkbox_Enabled.Name = StringTable.ie(-1719605981);
        chkbox_Enabled.Size = new Size(86, 19);
        chkbox_Enabled.TabIndex = 0;
        chkbox_Enabled.Text = StringTable.ie(-1719605963);
        chkbox_Enabled.UseVisualStyleBackColor = true;
        chkbox_Enabled.CheckedChanged += chkbox_Enabled_CheckedChanged_1;
        // 
        // pnl_Settings
        // 
        pnl_Settings.Controls.Add(grp_Access);
        pnl_Settings.Enabled = false;
        pnl_Settings.Location = new Point(1, 20);
        pnl_Settings.Name = StringTable.ie(-1719605990);
        pnl_Settings.Size = new Size(315, 327);
        pnl_Settings.TabIndex = 1;
        // 
        // btn_Expand
        // 
        btn_Expand.Location = new Point(251, 353);
        btn_Expand.Name = StringTable.ie(-1719605994);
        btn_Expand.Size = new Size(75, 23);
        btn_Expand.TabIndex = 15;
        btn_Expand.Text = StringTable.ie(-1719605914);
        btn_Expand.UseVisualStyleBackColor = true;
        btn_Expand.Visible = false;
        btn_Expand.Click += btn_Expand_Click;
        // 
        // txtbox_Details
        // 
        txtbox_Details.Location = new Point(498, 82);
        txtbox_Details.Name = StringTable.ie(-1719605891);
        txtbox_Details.Size = new Size(100, 20);
        txtbox_Details.TabIndex = 16;
        txtbox_Details.TextChanged += txtArea_TextChanged;
        // 
        // txtbox_Name
        // 
        txtbox_Name.Location = new Point(498, 43);
        txtbox_Name.Name = StringTable.ie(-1719605940);
        txtbox_Name.Size = new Size(100, 20);
        txtbox_Name.TabIndex = 17;
        txtbox_Name.TextChanged += txtArea_TextChanged;
        // 
        // txtbox_Text
        // 
        txtbox_Text.Location = new Point(498, 130);
        txtbox_Text.Name = StringTable.ie(-1719605924);
        txtbox_Text.Size = new Size(100, 20);
        txtbox_Text.TabIndex = 18;
        txtbox_Text.TextChanged += txtArea_TextChanged;
        // 
        // lbl_Name
        // 
        lbl_Name.AutoSize = true;
        lbl_Name.Location = new Point(501, 24);
        lbl_Name.Name = StringTable.ie(-1719602624);
        lbl_Name.Size = new Size(37, 15);
        lbl_Name.TabIndex = 19;
        lbl_Name.Text = StringTable.ie(-1719605856);
        // 
        // lbl_Details
        // 
        lbl_Details.AutoSize = true;
        lbl_Details.Location = new Point(501, 66);
        lbl_Details.Name = StringTable.ie(-1719600646);
        lbl_Details.Size = new Size(49, 15);
        lbl_Details.TabIndex = 20;
        lbl_Details.Text = StringTable.ie(-1719605828);
        // 
        // lbl_Text
        // 
        lbl_Text.AutoSize = true;
        lbl_Text.Location = new Point(501, 114);
        lbl_Text.Name = StringTable.ie(-1719602858);
        lbl_Text.Size = new Size(57, 15);
        lbl_Text.TabIndex = 21;
        lbl_Text.Text = StringTable.ie(-1719605873);
        // 
        // lbl_Template
        // 
        lbl_Template.AutoSize = true;
        lbl_Template.Location = new Point(501, 153);
        lbl_Template.Name = StringTable.ie(-1719602679);
        lbl_Template.Size = new Size(63, 15);
        lbl_Template.TabIndex = 23;
        lbl_Template.Text = StringTable.ie(-1719605864);
        // 
        // txtbox_Template
        // 
        txtbox_Template.Location = new Point(498, 169);
        txtbox_Template.Name = StringTable.ie(-1719605783);
        txtbox_Template.Size = new Size(100, 20);
        txtbox_Template.TabIndex = 22;
        txtbox_Template.TextChanged += txtArea_TextChanged;
        // 
        // lbl_Descr
        // 
        lbl_Descr.AutoSize = true;
        lbl_Descr.Location = new Point(501, 192);
        lbl_Descr.Name = StringTable.ie(-1719599559);
        lbl_Descr.Size = new Size(69, 15);
        lbl_Descr.TabIndex = 25;
        lbl_Descr.Text = StringTable.ie(-1719605762);
        // 
        // txtbox_Descr
        // 
        txtbox_Descr.Location = new Point(498, 208);
        txtbox_Descr.Name = StringTable.ie(-1719605812);
        txtbox_Descr.Size = new Size(100, 20);
        txtbox_Descr.TabIndex = 24;
        txtbox_Descr.TextChanged += txtArea_TextChanged;
        // 
        // txtbox_Slej
        // 
        txtbox_Slej.Enabled = false;
        txtbox_Slej.Location = new Point(6, 83);
        txtbox_Slej.Multiline = true;
        txtbox_Slej.Name = StringTable.ie(-1719605802);
        txtbox_Slej.Size = new Size(160, 84);
        txtbox_Slej.TabIndex = 26;
        txtbox_Slej.TextChanged += txtbox_Slej_TextChanged;
        txtbox_Slej.Leave += txtbox_Slej_Leave;
        // 
        // lbl_Priority
        // 
        lbl_Priority.AutoSize = true;
        lbl_Priority.Location = new Point(3, 0);
        lbl_Priority.Name = StringTable.ie(-1719605698);
        lbl_Priority.Size = new Size(54, 15);
        lbl_Priority.TabIndex = 27;
        lbl_Priority.Text = StringTable.ie(-1719605751);
        // 
        // radioButton1
        // 
        radioButton1.AutoSize = true;
        radioButton1.Location = new Point(6, 38);
        radioButton1.Name = StringTable.ie(-1719605734);
        radioButton1.Size = new Size(133, 19);
        radioButton1.TabIndex = 28;
        radioButton1.Text = StringTable.ie(-1719605657);
        radioButton1.UseVisualStyleBackColor = true;
        radioButton1.CheckedChanged += radioButton1_CheckedChanged;
        // 
        // radioButton3
        // 
        radioButton3.AutoSize = true;
        radioButton3.Location = new Point(6, 60);
        radioButton3.Name = StringTable.ie(-1719605688);
        radioButton3.Size = new Size(102, 19);
        radioButton3.TabIndex = 29;
        radioButton3.Text = StringTable.ie(-1719605680);
        radioButton3.UseVisualStyleBackColor = true;
        radioButton3.CheckedChanged += radioButton3_CheckedChanged;
        // 
        // pnl_Priority
        // 
        pnl_Priority.Controls.Add(radioButton4);
        pnl_Priority.Controls.Add(txtbox_Slej);
        pnl_Priority.Controls.Add(radioButton3);
        pnl_Priority.Controls.Add(lbl_Priority);
        pnl_Priority.Controls.Add(radioButton1);
        pnl_Priority.Location = new Point(322, 20);
        pnl_Priority.Name = StringTable.ie(-1719605595);
        pnl_Priority.Size = new Size(173, 217);
        pnl_Priority.TabIndex = 30;
        // 
        // radioButton4
        // 
        radioButton4.AutoSize = true;
        radioButton4.Checked = true;
        radioButton4.Location = new Point(6, 16);
        radioButton4.Name = StringTable.ie(-1719605584);
        radioButton4.Size = new Size(57, 19);
        radioButton4.TabIndex = 30;
        radioButton4.TabStop = true;
        radioButton4.Text = StringTable.ie(-1719605605);
        radioButton4.UseVisualStyleBackColor = true;
        radioButton4.CheckedChanged += radioButton4_CheckedChanged;
        // 
        // lbl_CollapsedSize
        // 
        lbl_CollapsedSize.AutoSize = true;
        lbl_CollapsedSize.Location = new Point(497, 379);
        lbl_CollapsedSize.Name = StringTable.ie(-1719605609);
        lbl_CollapsedSize.Size = new Size(46, 15);
        lbl_CollapsedSize.TabIndex = 31;
        lbl_CollapsedSize.Text = StringTable.ie(-1719605609);
        lbl_CollapsedSize.Visible = false;
        // 
        // lbl_ExpandedSize
        // 
        lbl_ExpandedSize.AutoSize = true;
        lbl_ExpandedSize.Location = new Point(609, 379);
        lbl_ExpandedSize.Name = StringTable.ie(-1719605535);
        lbl_ExpandedSize.Size = new Size(99, 15);
        lbl_ExpandedSize.TabIndex = 32;
        lbl_ExpandedSize.Text = StringTable.ie(-1719605535);
        lbl_ExpandedSize.Visible = false;
        // 
        // AccountListForm
        // 
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btn_Cancel;
        ClientSize = new Size(672, 540);
        Controls.Add(lbl_ExpandedSize);
        Controls.Add(lbl_CollapsedSize);
        Controls.Add(pnl_Priority);
        Controls.Add(lbl_Descr);
        Controls.Add(txtbox_Descr);
        Controls.Add(lbl_Template);
        Controls.Add(txtbox_Template);
        Controls.Add(lbl_Text);
        Controls.Add(lbl_Details);
        Controls.Add(lbl_Name);
        Controls.Add(txtbox_Text);
        Controls.Add(txtbox_Name);
        Controls.Add(txtbox_Details);
        Controls.Add(btn_Expand);
        Controls.Add(pnl_Settings);
        Controls.Add(btn_Cancel);
        Controls.Add(bwOK);
        Controls.Add(chkbox_Enabled);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        KeyPreview = true;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringTable.ie(-1719605557);
        ShowIcon = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = StringTable.ie(-1719605461);
        Load += AccountListForm_Load;
        KeyDown += AccountListForm_KeyDown;
        grp_Access.ResumeLayout(false);
        grp_Access.PerformLayout();
        pnl_Tags.ResumeLayout(false);
        pnl_Scopes.ResumeLayout(false);
        pnl_Settings.ResumeLayout(false);
        pnl_Priority.ResumeLayout(false);
        pnl_Priority.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
