/*
 * Preferences page that lists endpoint source configurations and lets the user add, edit and
 * remove them. Each list item shows a label and its telegram source names, and keeps the
 * SourceConfiguration in its Tag, so the list view is the working copy. Add, edit and remove set
 * _updated. SaveSettings writes the endpoint list back only when _updated is set, then saves all
 * settings and restarts telegram IO. Dialog loops keep labels unique across the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using BosMon.Exceptions;
using BosMon.Data;
using BosMon.Gui;

internal sealed class AccountsPreferencesControl : UserControl, IPreferencesUserControl
{
    /// <summary>
    /// Set by every add, edit and remove, and cleared by LoadSettings; SaveEndpoints writes nothing
    /// while it is false.
    /// </summary>
    private bool _updated;

    private AppContext _context;

    private IContainer components;
    private GroupBox groupBox_endpoints;
    private CheckBox checkBox_endpoints;
    private Button button_del;
    private Button button_edt;
    private Button button_add;
    private BosMonListView listView_endpoints;
    private ColumnHeader columnHeader_endpoint;
    private ColumnHeader columnHeader_sources;
    private Label label_info;


    public AccountsPreferencesControl(AppContext context)
    {
        if (context == null) { throw new BosMonArgumentNullException(); }

        _context = context;
        InitializeComponent();
    }


    public void LoadSettings()
    {
        checkBox_endpoints.Checked = _context.GetSettings().GetUseEndPoints();
        LoadEndpoints();
        if (listView_endpoints.Items.Count > 0)
        {
            listView_endpoints.Items[0].Selected = true;
        }

        // Filling the list uses the display-only AddEndpoint overload, which leaves the flag
        // alone, so a freshly loaded page counts as unchanged.
        _updated = false;
    }

    public bool SaveSettings()
    {
        _context.GetSettings().SetUseEndPoints(checkBox_endpoints.Checked);
        SaveEndpoints();
        // Settings are saved, then telegram IO is stopped and started on every save, even when
        // nothing changed; endpoints are initialized only if the saved flag is on.
        _context.SaveSettings();
        _context.StopTelegramIO();
        _context.StartTelegramIO();

        if (_context.GetSettings().GetUseEndPoints())
        {
            _context.InitializeEndPoints();
        }

        return true;
    }

    public void ResetSettings()
    {

    }


    private ListViewItem AddEndpoint(SourceConfiguration endpoint)
    {
        ITelegramSource source;

        string label = endpoint.GetLabel();
        string strUseSource = string.Empty;
        // Channel ids with no matching telegram source are skipped silently.
        foreach (int id in endpoint.GetChannelIds())
        {
            if (AppContext.GetTelegramSources().Sources.TryGetValue(id, out source))
            {
                strUseSource += ", " + source.SourceName;
            }
        }
        if (strUseSource.Length > 0)
        {
            // Removes the leading separator: sources A and B give ", A, B", which becomes "A, B".
            strUseSource = strUseSource.Substring(2);
        }

        ListViewItem item = new ListViewItem(
            label
            );
        item.SubItems.Add(strUseSource);

        item.Tag = endpoint;

        listView_endpoints.Items.Add(item);
        return item;
    }

    private void LoadEndpoints()
    {
        // When the settings have no source array, the list is left exactly as it was, not cleared.
        if (_context.GetSettings().GetSources() != null)
        {
            listView_endpoints.BeginUpdate();
            listView_endpoints.Items.Clear();

            try
            {
                foreach (SourceConfiguration endpoint in _context.GetSettings().GetSources())
                {
                    AddEndpoint(endpoint);
                }

                listView_endpoints.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
            }
            finally
            {
                listView_endpoints.EndUpdate();
            }
        }
    }

    private void SaveEndpoints()
    {

        // If there are changes to save...
        if (_updated)
        {
            // Create list
            SourceConfiguration[] endPoints = new SourceConfiguration[listView_endpoints.Items.Count];

            // Fill list
            int i = 0;
            foreach (ListViewItem item in listView_endpoints.Items)
            {
                // Items are copied in display order, so the saved order matches the list order
                // after any edits.
                endPoints[i++] = (SourceConfiguration)item.Tag;
            }

            // Save endpoints.
            _context.GetSettings().SetSources(endPoints);
        }
    }

    private bool IsTagUsed(string tag)
    {

        foreach (ListViewItem item in listView_endpoints.Items)
        {
            // Exact string comparison of labels against every item, including the one being
            // edited.
            if (((SourceConfiguration)item.Tag).GetLabel() == tag)
            {
                return true;
            }
        }

        return false;
    }

    private void AddEndpoint()
    {
        SourceConfiguration item = null;

        while (true)
        {
            // After a rejected label the dialog reopens pre-filled with the rejected
            // configuration, so the user keeps their input; Cancel discards it.
            var picker = new FilterEditForm(_context, item);

            if (picker.ShowDialog() == DialogResult.Cancel)
            {
                return;
            }

            item = picker.GetFilterConfig();
            if (IsTagUsed(item.GetLabel()))
            {
                BosMonMessageBox.Show(StringTable.Get(-1719604089));
                continue;
            }

            break;
        }

        ListViewItem lvitem = AddEndpoint(item);

        lvitem.Selected = true;
        _updated = true;
    }

    private void EditSelectedEndpoint()
    {
        if (listView_endpoints.SelectedItems.Count == 1)
        {
            ListViewItem item = listView_endpoints.SelectedItems[0];
            EditEndpoint(item);
        }
    }

    private void EditEndpoint(ListViewItem item)
    {
        if (item == null) { throw new BosMonArgumentNullException(); }

        SourceConfiguration setting = (SourceConfiguration)item.Tag;
        SourceConfiguration modified = setting;

        while (true)
        {
            FilterEditForm picker = new FilterEditForm(_context, modified);

            if (picker.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            modified = picker.GetFilterConfig();
            // A label left unchanged is allowed, because the item being edited would otherwise
            // match itself.
            if ((modified.GetLabel() != setting.GetLabel()) && IsTagUsed(modified.GetLabel()))
            {
                BosMonMessageBox.Show(StringTable.Get(-1719604089));
                continue;
            }

            break;
        }

        // The edit replaces the item by removing it and appending the new one, so an edited
        // endpoint moves to the end of the list.
        RemoveEndpoint(item);
        item = AddEndpoint(modified);

        item.Selected = true;
        _updated = true;
    }

    private void RemoveSelectedEndpoint()
    {
        if (listView_endpoints.SelectedItems.Count == 1)
        {
            // Only Yes removes the item; No and Cancel both leave the list unchanged.
            if (BosMonMessageBox.Show(StringTable.Get(-1719603926), StringTable.Get(-1719603946), MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
            {
                int index = listView_endpoints.SelectedIndices[0];

                ListViewItem item = listView_endpoints.SelectedItems[0];
                RemoveEndpoint(item);

                // Selection moves to the item that took the removed one's place, or to the new
                // last item. For example, removing index 2 of 3 leaves 2 items, so index 1 is
                // selected. Removing the only item leaves nothing selected.
                if (listView_endpoints.Items.Count > index)
                {
                    listView_endpoints.Items[index].Selected = true;
                }
                else
                {
                    if (listView_endpoints.Items.Count > 0)
                    {
                        listView_endpoints.Items[index - 1].Selected = true;
                    }
                }
            }
        }
    }

    private void RemoveEndpoint(ListViewItem item)
    {
        if (item == null) { throw new BosMonArgumentNullException(); }

        listView_endpoints.Items.Remove(item);
        _updated = true;
    }

    private void SetButtons()
    {
        // Edit and delete act on exactly one selected item, so the buttons are enabled only in
        // that case.
        if (listView_endpoints.SelectedItems.Count == 1)
        {
            button_edt.Enabled = true;
            button_del.Enabled = true;
        }
        else
        {
            button_edt.Enabled = false;
            button_del.Enabled = false;
        }
    }

    private void checkBox_endpoints_CheckedChanged(Object sender, EventArgs e)
    {
        // Each event handler catches every exception and shows it in an error box instead of
        // letting it escape the UI event.
        try
        {
            // The whole group, including the list and its buttons, follows the checkbox.
            groupBox_endpoints.Enabled = checkBox_endpoints.Checked;
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    private void listView_endpoints_SelectedIndexChanged(Object sender, EventArgs e)
    {
        try
        {
            SetButtons();
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    private void button_add_Click(Object sender, EventArgs e)
    {
        try
        {
            AddEndpoint();
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    private void button_edit_Click(Object sender, EventArgs e)
    {
        try
        {
            EditSelectedEndpoint();
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    private void button_remove_Click(Object sender, EventArgs e)
    {
        try
        {
            RemoveSelectedEndpoint();
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    private void listView_endpoints_DoubleClick(Object sender, EventArgs e)
    {
        try
        {
            EditSelectedEndpoint();
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }


    protected override void Dispose(Boolean disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// The group box and the edit and delete buttons start disabled. The checkbox and selection
    /// handlers enable them later.
    /// </summary>
    private void InitializeComponent()
    {
        groupBox_endpoints = new GroupBox();
        button_del = new Button();
        button_edt = new Button();
        button_add = new Button();
        listView_endpoints = new BosMonListView();
        columnHeader_endpoint = new ColumnHeader();
        columnHeader_sources = new ColumnHeader();
        checkBox_endpoints = new CheckBox();
        label_info = new Label();
        groupBox_endpoints.SuspendLayout();
        SuspendLayout();
        // groupBox_endpoints
        groupBox_endpoints.Controls.Add(button_del);
        groupBox_endpoints.Controls.Add(button_edt);
        groupBox_endpoints.Controls.Add(button_add);
        groupBox_endpoints.Controls.Add(listView_endpoints);
        groupBox_endpoints.Enabled = false;
        groupBox_endpoints.Location = new System.Drawing.Point(3, 11);
        groupBox_endpoints.Name = "groupBox_endpoints";
        groupBox_endpoints.Size = new System.Drawing.Size(394, 270);
        groupBox_endpoints.TabIndex = 0;
        groupBox_endpoints.TabStop = false;
        // button_del
        button_del.Enabled = false;
        button_del.Location = new System.Drawing.Point(174, 237);
        button_del.Name = "button_del";
        button_del.Size = new System.Drawing.Size(75, 23);
        button_del.TabIndex = 3;
        button_del.Text = StringTable.Get(-1719603881);
        button_del.UseVisualStyleBackColor = true;
        button_del.Click += new System.EventHandler(button_remove_Click);
        // button_edt
        button_edt.Enabled = false;
        button_edt.Location = new System.Drawing.Point(93, 237);
        button_edt.Name = "button_edt";
        button_edt.Size = new System.Drawing.Size(75, 23);
        button_edt.TabIndex = 2;
        button_edt.Text = StringTable.Get(-1719599470);
        button_edt.UseVisualStyleBackColor = true;
        button_edt.Click += new System.EventHandler(button_edit_Click);
        // button_add
        button_add.Location = new System.Drawing.Point(12, 237);
        button_add.Name = "button_add";
        button_add.Size = new System.Drawing.Size(75, 23);
        button_add.TabIndex = 1;
        button_add.Text = StringTable.Get(-1719606082);
        button_add.UseVisualStyleBackColor = true;
        button_add.Click += new System.EventHandler(button_add_Click);
        // listView_endpoints
        listView_endpoints.Columns.AddRange(new ColumnHeader[] { columnHeader_endpoint, columnHeader_sources });
        listView_endpoints.ForbidEmptySelection = true;
        listView_endpoints.Location = new System.Drawing.Point(6, 19);
        listView_endpoints.Name = "listView_endpoints";
        listView_endpoints.Size = new System.Drawing.Size(382, 212);
        listView_endpoints.TabIndex = 0;
        listView_endpoints.UseCompatibleStateImageBehavior = false;
        listView_endpoints.View = View.Details;
        listView_endpoints.SelectedIndexChanged += new System.EventHandler(listView_endpoints_SelectedIndexChanged);
        listView_endpoints.DoubleClick += new System.EventHandler(listView_endpoints_DoubleClick);
        // columnHeader_endpoint
        columnHeader_endpoint.Text = "Endpoint";
        // columnHeader_sources
        columnHeader_sources.Text = "Telegram Sources";
        // checkBox_endpoints
        checkBox_endpoints.AutoSize = true;
        checkBox_endpoints.Location = new System.Drawing.Point(15, 9);
        checkBox_endpoints.Name = "checkBox_endpoints";
        checkBox_endpoints.Size = new System.Drawing.Size(200, 17);
        checkBox_endpoints.TabIndex = 1;
        checkBox_endpoints.Text = StringTable.Get(-1719603747);
        checkBox_endpoints.UseVisualStyleBackColor = true;
        checkBox_endpoints.CheckedChanged += new System.EventHandler(checkBox_endpoints_CheckedChanged);
        // label_info
        label_info.AutoSize = true;
        label_info.Location = new System.Drawing.Point(25, 298);
        label_info.Name = StringTable.Get(-1719599314);
        label_info.Size = new System.Drawing.Size(335, 13);
        label_info.TabIndex = 2;
        label_info.Text = StringTable.Get(-1719603659);
        // AccountsPreferencesControl
        AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(label_info);
        Controls.Add(checkBox_endpoints);
        Controls.Add(groupBox_endpoints);
        Name = "AccountsPreferencesControl";
        Size = new System.Drawing.Size(400, 350);
        groupBox_endpoints.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }
}
