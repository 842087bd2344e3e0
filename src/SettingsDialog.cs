/*
 * Lets the user edit a channel's enabled flag and label in a modal form. OnFormLoad copies both
 * values into the controls, and the checkbox enables the group that holds the label box. OK first
 * rejects a label that another channel already uses. It then writes back only when mConfigChanged
 * is set and closes with OK, otherwise it closes with Ignore.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BosMon.Exceptions;
using TelegramNetIO;

/// <summary>
/// Settings dialog 
/// </summary>
sealed class SettingsDialog : Form
{
    private ConfigTemplate mChannelSetting;
    private AppContext mPlugin;
    /// <summary>
    /// Set only by OnCheckedChanged. That handler also fires when OnFormLoad switches the checkbox
    /// from its unchecked default to a stored enabled flag, while label edits alone never set this
    /// field.
    /// </summary>
    private bool mConfigChanged;
    private IContainer components;
    private Label labelName;
    private TextBox textBoxUri;
    private Button buttonOk;
    private Button buttonCancel;
    private Label labelUrl;
    private Label labelPath;
    private CheckBox checkBox;
    private GroupBox groupBox;

    #region Creator
    public SettingsDialog(AppContext plugin, ConfigTemplate aSettings)
    {
        if (aSettings == null)
            throw new BosMonArgumentNullException();
           
        this.mChannelSetting = aSettings;

        if (plugin == null)
            throw new BosMonArgumentNullException();

        this.mPlugin = plugin;

        this.InitializeComponent();
    }
    #endregion

    #region Implementation

    public ConfigTemplate GetSource()
    {
        return mChannelSetting;
    }
    private void DoPutInputDataCheck()
    {
        /// [tr] Prüfen ob der Verbindungsname korrekt ist
        foreach (IConnectionEvents walk in mPlugin.GetInChannels())
        {
            // Skips the channel being edited, compared by reference, so keeping its own label is
            // not a conflict.
            if (walk.GetSettings() == mChannelSetting)
                continue;

            // The comparison ignores case, so "Alpha" clashes with an existing "alpha". The throw
            // happens before any setting is written or the form is closed.
            if (walk.GetSettings().GetLabel().Equals(textBoxUri.Text, StringComparison.OrdinalIgnoreCase) == true)
                throw new BosMonException(Common.LANGUAGE_HANDLER("00026"));
        }
    }
    #endregion

    #region Events
    private void OnCancelClick(Object sender, EventArgs e)
    {
        this.DialogResult = DialogResult.Cancel;            
        this.Close();
    }

    private void OnCheckedChanged(object sender, EventArgs e)
    {
        mConfigChanged = true;
        groupBox.Enabled = checkBox.Checked;
    }

    private void OnUriTextChanged(object sender, EventArgs e)
    {
        // Previews the address the channel's pages will use. For example, text "abc" shows
        // HTTP_BASEURI followed by "abc".
        labelPath.Text = Common.HTTP_BASEURI + textBoxUri.Text.ToLower();
    }

    private void OnFormLoad(object sender, EventArgs e)
    {
        checkBox.Checked = mChannelSetting.GetEnabled();
        textBoxUri.Text = mChannelSetting.GetLabel();
    }

    private void OnOkClick(object sender, EventArgs e)
    {
        // Do input checks
        this.DoPutInputDataCheck();

        /// Fill settings
        if (mConfigChanged == true)
        {
            mChannelSetting.SetLabel(textBoxUri.Text);
            mChannelSetting.SetEnabled(checkBox.Checked);

            mConfigChanged = false;
            
            this.DialogResult = DialogResult.OK;
        }
        else
        {
            this.DialogResult = DialogResult.Ignore;
        }

        this.Close();
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.labelName = new Label();
        this.textBoxUri = new TextBox();
        this.buttonOk = new Button();
        this.buttonCancel = new Button();
        this.labelUrl = new Label();
        this.labelPath = new Label();
        this.checkBox = new CheckBox();
        this.groupBox = new GroupBox();
        this.groupBox.SuspendLayout();
        this.SuspendLayout();
        // 
        // labelName
        // 
        this.labelName.AutoSize = true;
        this.labelName.Location = new System.Drawing.Point(5, 22);
        this.labelName.Name = "labelName";
        this.labelName.Size = new System.Drawing.Size(38, 13);
        this.labelName.TabIndex = 0;
        this.labelName.Text = "Name:";
        // 
        // textBoxUri
        // 
        this.textBoxUri.CharacterCasing = CharacterCasing.Lower;
        this.textBoxUri.Location = new System.Drawing.Point(49, 19);
        this.textBoxUri.Name = "textBoxUri";
        this.textBoxUri.Size = new System.Drawing.Size(100, 20);
        this.textBoxUri.TabIndex = 1;
        this.textBoxUri.TextChanged += new EventHandler(this.OnUriTextChanged);
        // 
        // buttonOk
        // 
        this.buttonOk.Location = new System.Drawing.Point(124, 124);
        this.buttonOk.Name = "buttonOk";
        this.buttonOk.Size = new System.Drawing.Size(75, 23);
        this.buttonOk.TabIndex = 2;
        this.buttonOk.Text = "OK";
        this.buttonOk.UseVisualStyleBackColor = true;
        this.buttonOk.Click += new EventHandler(this.OnOkClick);
        // 
        // buttonCancel
        // 
        this.buttonCancel.DialogResult = DialogResult.Cancel;
        this.buttonCancel.Location = new System.Drawing.Point(205, 124);
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.Size = new System.Drawing.Size(75, 23);
        this.buttonCancel.TabIndex = 3;
        this.buttonCancel.Text = "Cancel";
        this.buttonCancel.UseVisualStyleBackColor = true;
        this.buttonCancel.Click += new EventHandler(this.OnCancelClick);
        // 
        // labelUrl
        // 
        this.labelUrl.AutoSize = true;
        this.labelUrl.Location = new System.Drawing.Point(8, 56);
        this.labelUrl.Name = "labelUrl";
        this.labelUrl.Size = new System.Drawing.Size(32, 13);
        this.labelUrl.TabIndex = 4;
        this.labelUrl.Text = "URL:";
        // 
        // labelPath
        // 
        this.labelPath.Location = new System.Drawing.Point(48, 56);
        this.labelPath.Name = "labelPath";
        this.labelPath.Size = new System.Drawing.Size(223, 13);
        this.labelPath.TabIndex = 5;
        this.labelPath.Text = "";
        // 
        // checkBox
        // 
        this.checkBox.AutoSize = true;
        this.checkBox.Location = new System.Drawing.Point(14, 4);
        this.checkBox.Name = "checkBox";
        this.checkBox.Size = new System.Drawing.Size(79, 17);
        this.checkBox.TabIndex = 6;
        this.checkBox.Text = "Enabled";
        this.checkBox.UseVisualStyleBackColor = true;
        this.checkBox.CheckedChanged += new EventHandler(this.OnCheckedChanged);
        // 
        // groupBox
        // 
        this.groupBox.Controls.Add(this.textBoxUri);
        this.groupBox.Controls.Add(this.labelName);
        this.groupBox.Controls.Add(this.labelPath);
        this.groupBox.Controls.Add(this.labelUrl);
        this.groupBox.Enabled = false;
        this.groupBox.Location = new System.Drawing.Point(3, 18);
        this.groupBox.Name = "groupBox";
        this.groupBox.Size = new System.Drawing.Size(277, 100);
        this.groupBox.TabIndex = 7;
        this.groupBox.TabStop = false;
        // 
        // SettingsDialog
        // 
        this.AcceptButton = this.buttonOk;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        this.ClientSize = new System.Drawing.Size(292, 155);
        this.Controls.Add(this.checkBox);
        this.Controls.Add(this.groupBox);
        this.Controls.Add(this.buttonCancel);
        this.Controls.Add(this.buttonOk);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SettingsDialog";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Settings";
        this.Load += new EventHandler(this.OnFormLoad);
        this.groupBox.ResumeLayout(false);
        this.groupBox.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
