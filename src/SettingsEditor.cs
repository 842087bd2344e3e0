/*
 * Modal dialog that edits a SettingsData. FormLoaded fills the controls from the passed settings,
 * and change handlers set a modified flag. Apply validates the input, then builds a new
 * SettingsData that replaces the field and is read back through GetSettings. The grouping and
 * range alarm configurations are the source settings' own objects and are edited live: their check
 * boxes and sub-dialogs change them in place, before Apply. For that reason Cancel, and any close
 * without OK, restores the Enabled flags captured at load.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using BosMon.Gui;
using BosMon.Data;
using DemodWaveBML.TelegramGrouping;
using DemodWaveBML.RangeAlarm;
using DemodWaveBML.Gui;
using DemodWaveBML.Data;

sealed class SettingsEditor : Form
{

    /// <summary>
    /// Starts as the source settings passed in. StoreSettings replaces it with a new object on
    /// Apply, and GetSettings returns that object.
    /// </summary>
    SettingsData settings;

    /// <summary>
    /// Enabled flags of the live range alarm and grouping configurations as captured by
    /// LoadControls; they are restored on Cancel or when the window closes without OK.
    /// </summary>
    bool rangeAlarmWasEnabled;

    bool groupingWasEnabled;

    /// <summary>
    /// Same object as the source settings' grouping configuration, not a copy, so check box and
    /// sub-dialog edits change it in place.
    /// </summary>
    TelegramGroupingConfiguration groupingConfiguration;

    RangeAlarmConfiguration rangeAlarmConfiguration;

    /// <summary>
    /// Set by any control change. FormLoaded clears it after filling the controls, and Apply with
    /// it still false ends the dialog as Cancel.
    /// </summary>
    bool modified;

    IContainer components;
    TextBox nameTextBox;
    Label nameLabel;
    CheckBox tcpCheckBox;
    GroupBox tcpGroupBox;
    CheckBox sslCheckBox;
    GroupBox mqttGroupBox;
    TextBox mqttPasswordTextBox;
    Label mqttPasswordLabel;
    TextBox portTextBox;
    TextBox serverTextBox;
    Label portLabel;
    Label serverLabel;
    Button cancelButton;
    Button okButton;
    GroupBox processingGroupBox;
    CheckBox groupingCheckBox;
    Button rangeAlarmSettingsButton;
    CheckBox rangeAlarmCheckBox;
    Button groupingSettingsButton;

    /// <summary>
    /// sourceSettings is dereferenced here, so null throws. The handlers attached below come in
    /// addition to those set in InitializeComponent; all of them only set modified.
    /// </summary>
    public SettingsEditor(SettingsData sourceSettings)
    {

        InitializeComponent();

        settings = sourceSettings;

        groupingConfiguration = sourceSettings.GetTelegramGrouping();

        rangeAlarmConfiguration = sourceSettings.GetRangeAlarm();

        nameTextBox.TextChanged += OnSettingChanged;

        tcpCheckBox.CheckedChanged += OnSettingChanged;

        serverTextBox.TextChanged += OnSettingChanged;

        portTextBox.TextChanged += OnSettingChanged;

        sslCheckBox.CheckedChanged += OnSettingChanged;

        mqttPasswordTextBox.TextChanged += OnSettingChanged;

        // Closing the window other than through Apply undoes the live edits as Cancel does.
        FormClosed += (sender, e) => { if (DialogResult != DialogResult.OK) { rangeAlarmConfiguration.Enabled = rangeAlarmWasEnabled; groupingConfiguration.Enabled = groupingWasEnabled; } };

    }


    bool ValidateServer()
    {
        return ValidateAddress(serverTextBox, portTextBox);
    }


    bool ValidatePassword()
    {

        // A password is required only when SSL is ticked, which matches SslCheckedChanged enabling
        // the password group only then.
        if (sslCheckBox.Checked && string.IsNullOrEmpty(mqttPasswordTextBox.Text))
        {
            BosMonMessageBox.Show("Please enter MQTT password!", "BosMon");
            mqttPasswordTextBox.Focus();
            return false;
        }

        return true;
    }


    bool ValidateName()
    {

        if (string.IsNullOrEmpty(nameTextBox.Text))
        {
            BosMonMessageBox.Show("Please specify TelegramNet source name!", "BosMon");
            nameTextBox.Focus();
            return false;
        }

        return true;
    }


    /// <summary>
    /// Checks the host, then the port, and stops at the first problem with focus moved to the
    /// offending box.
    /// </summary>
    bool ValidateAddress(TextBox host, TextBox port)
    {

        if (string.IsNullOrEmpty(host.Text))
        {
            BosMonMessageBox.Show("Enter IP address!", "BosMon");
            host.Focus();
            return false;
        }

        if (string.IsNullOrEmpty(port.Text))
        {
            BosMonMessageBox.Show("Enter server port!", "BosMon");
            port.Focus();
            return false;
        }


        bool valid = true;

        // Convert.ToInt32 throws on text such as "abc" or on a value beyond int range, and both
        // count as invalid, as does "0". No upper limit is checked, so "70000" passes.
        try
        {
            if (Convert.ToInt32(port.Text) <= 0)
            {
                valid = false;
            }
        }
        catch (Exception)
        {
            valid = false;
        }

        if (!valid)
        {
            BosMonMessageBox.Show("Incorrect port number!", "BosMon");
            port.Focus();
            return false;
        }

        return true;

    }


    public SettingsData GetSettings()
    {
        return settings;
    }


    void LoadControls()
    {

        nameTextBox.Text = settings.GetLabel();

        // Ticking this raises the handler that enables the TCP group box. An unticked value raises
        // nothing, so the box keeps its designer-set disabled state.
        tcpCheckBox.Checked = settings.IsEnabled();

        serverTextBox.Text = settings.GetHost();

        portTextBox.Text = settings.GetPort().ToString();

        mqttPasswordTextBox.Text = settings.GetMqttPassword();

        sslCheckBox.Checked = settings.GetUseSsl();

        // Setting Checked to a new value raises CheckedChanged, which writes the live
        // configuration and sets modified. FormLoaded clears modified afterwards for that reason.
        groupingCheckBox.Checked = (groupingWasEnabled = groupingConfiguration.Enabled);

        rangeAlarmCheckBox.Checked = (rangeAlarmWasEnabled = rangeAlarmConfiguration.Enabled);
    }


    bool StoreSettings()
    {

        // A fresh object is built instead of editing settings. Filter, channel ids, id and both
        // processing configurations are carried over from the source.
        SettingsData teleNetIOOptions = new SettingsData();

        if (settings != null)
        {
            teleNetIOOptions.SetFilter(settings.GetFilter());

            teleNetIOOptions.GetChannelIds().AddRange(settings.GetChannelIds());

            teleNetIOOptions.SetUniqueId(settings.GetUniqueId());

            teleNetIOOptions.GetTelegramGrouping().Import(groupingConfiguration);

            teleNetIOOptions.GetRangeAlarm().Import(rangeAlarmConfiguration);
        }


        teleNetIOOptions.SetEnabled(tcpCheckBox.Checked);

        teleNetIOOptions.SetLabel(nameTextBox.Text);



        // Connection fields and processing flags are taken from the controls only when the source
        // is enabled; otherwise these setters are skipped.
        if (teleNetIOOptions.IsEnabled())
        {

            teleNetIOOptions.SetHost(serverTextBox.Text);

            // Parses without a guard because OkButtonClick has already validated the port under
            // the same condition, with tcpCheckBox ticked.
            teleNetIOOptions.SetPort(Convert.ToInt32(portTextBox.Text));


            teleNetIOOptions.SetUseSsl(sslCheckBox.Checked);

            teleNetIOOptions.SetMqttPassword(mqttPasswordTextBox.Text);


            teleNetIOOptions.GetTelegramGrouping().Enabled = groupingCheckBox.Checked;

            teleNetIOOptions.GetRangeAlarm().Enabled = rangeAlarmCheckBox.Checked;


        }

        settings = teleNetIOOptions;

        return true;

    }


    /// <summary>
    /// Runs on Load, after the constructor, so the controls are filled as the window opens. Errors
    /// are shown in the error box rather than thrown.
    /// </summary>
    void FormLoaded(object sender, EventArgs e)
    {
        try
        {
            LoadControls();

            modified = false;

            nameTextBox.SelectAll();

        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }


    void OnSettingChanged(object sender, EventArgs e)
    {
        modified = true;
    }


    void OkButtonClick(object sender, EventArgs e)
    {

        try
        {

            // Server and password checks apply only when TCP is enabled. A failed check returns
            // with the dialog still open, because the Apply button has no DialogResult of its own.
            if (tcpCheckBox.Checked)
            {
                if (!ValidateServer() || !ValidatePassword())
                {
                    return;
                }
            }


            if (modified)
            {

                string groupingError;

                // At this point settings still refers to the source settings, so this checks the
                // same live configuration the check box and sub-dialog edited.
                if (groupingCheckBox.Checked && !TelegramGroupingManager.CheckConfiguration(settings.GetTelegramGrouping(), out groupingError))
                {
                    // A configuration error thrown here is caught below and shown in the error
                    // box, and the dialog stays open.
                    throw new Exception("Telegram grouping: " + groupingError);
                }

                string rangeAlarmError;

                if (rangeAlarmCheckBox.Checked && !RangeAlarmManager.CheckConfiguration(settings.GetRangeAlarm(), out rangeAlarmError))
                {
                    throw new Exception("Range alarm: " + rangeAlarmError);
                }


                if (StoreSettings())
                {
                    // Assigning DialogResult on a modal form closes it. The caller then reads the
                    // new object through GetSettings.
                    DialogResult = DialogResult.OK;
                }

            }
            else
            {
                // Nothing changed, so the dialog closes as Cancel and the FormClosed handler
                // restores the live flags.
                DialogResult = DialogResult.Cancel;
            }



        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }

    }


    void CancelButtonClick(object sender, EventArgs e)
    {

        try
        {

            // Undoes the live Enabled edits before closing. The designer already gives this button
            // DialogResult.Cancel.
            rangeAlarmConfiguration.Enabled = rangeAlarmWasEnabled;

            groupingConfiguration.Enabled = groupingWasEnabled;

            DialogResult = DialogResult.Cancel;

            Close();

        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }

    }


    void ServerTextChanged(object sender, EventArgs e)
    {
        modified = true;
    }


    void PortTextChanged(object sender, EventArgs e)
    {
        modified = true;
    }


    void PasswordTextChanged(object sender, EventArgs e)
    {
        modified = true;
    }


    void SslCheckedChanged(object sender, EventArgs e)
    {
        mqttGroupBox.Enabled = sslCheckBox.Checked;
        modified = true;
    }


    void GroupingCheckedChanged(object sender, EventArgs e)
    {

        bool enabled = false;

        try
        {

            // The settings button follows the check box, and the change goes straight into the
            // live configuration instead of waiting for Apply.
            groupingSettingsButton.Enabled = (enabled = groupingCheckBox.Checked);

            groupingConfiguration.Enabled = enabled;

            modified = true;

        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }

    }


    void NameTextChanged(object sender, EventArgs e)
    {
        modified = true;
    }


    void EnabledChanged(object sender, EventArgs e)
    {
        modified = true;
    }


    void OptionChanged(object sender, EventArgs e)
    {
        modified = true;
    }


    void GroupingSettingsClick(object sender, EventArgs e)
    {

        try
        {

            using TelegramGroupingDlg telegramGroupingDlg = new TelegramGroupingDlg(groupingConfiguration);

            // The sub-dialog edits groupingConfiguration in place. On OK the check box is
            // re-synced from it, which can raise GroupingCheckedChanged.
            if (telegramGroupingDlg.ShowDialog() == DialogResult.OK)
            {
                groupingCheckBox.Checked = groupingConfiguration.Enabled;
                modified = true;
            }

        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }

    }


    void RangeAlarmSettingsClick(object sender, EventArgs e)
    {

        try
        {

            using RangeAlarmDlg rangeAlarmDlg = new RangeAlarmDlg(rangeAlarmConfiguration);

            if (rangeAlarmDlg.ShowDialog() == DialogResult.OK)
            {
                // Same re-sync as for grouping: the check box follows the edited configuration,
                // which can raise RangeAlarmCheckedChanged.
                rangeAlarmCheckBox.Checked = rangeAlarmConfiguration.Enabled;
                modified = true;
            }

        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }

    }


    void RangeAlarmCheckedChanged(object sender, EventArgs e)
    {

        bool enabled = false;

        try
        {

            rangeAlarmSettingsButton.Enabled = (enabled = rangeAlarmCheckBox.Checked);

            rangeAlarmConfiguration.Enabled = enabled;

            modified = true;

        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }

    }


    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }


    /// <summary>
    /// The TCP group, the MQTT group and both Settings buttons start disabled, and only their check
    /// box handlers enable them. Escape maps to Cancel through CancelButton, and Enter maps to
    /// Apply through AcceptButton.
    /// </summary>
    void InitializeComponent()
    {

        nameTextBox = new TextBox();

        nameLabel = new Label();

        tcpCheckBox = new CheckBox();

        tcpGroupBox = new GroupBox();

        sslCheckBox = new CheckBox();

        processingGroupBox = new GroupBox();

        groupingCheckBox = new CheckBox();

        rangeAlarmSettingsButton = new Button();

        rangeAlarmCheckBox = new CheckBox();

        groupingSettingsButton = new Button();

        mqttGroupBox = new GroupBox();

        mqttPasswordTextBox = new TextBox();

        mqttPasswordLabel = new Label();

        portTextBox = new TextBox();

        serverLabel = new Label();

        serverTextBox = new TextBox();

        portLabel = new Label();

        cancelButton = new Button();

        okButton = new Button();


        tcpGroupBox.SuspendLayout();

        processingGroupBox.SuspendLayout();

        mqttGroupBox.SuspendLayout();


        base.SuspendLayout();

        nameTextBox.Location = new Point(50, 3);

        nameTextBox.Name = "m_nameTextbox";

        nameTextBox.Size = new Size(195, 20);

        nameTextBox.TabIndex = 3;

        nameTextBox.TextChanged += (object sender, EventArgs e) =>
        {
            modified = true;
        };


        nameLabel.AutoSize = true;

        nameLabel.Location = new Point(3, 6);

        nameLabel.Name = "m_nameLbl";

        nameLabel.Size = new Size(38, 13);

        nameLabel.TabIndex = 2;

        nameLabel.Text = "Name:";


        tcpCheckBox.AutoSize = true;

        tcpCheckBox.Location = new Point(12, 31);

        tcpCheckBox.Name = "m_tcpCheckBox";

        tcpCheckBox.Size = new Size(79, 17);

        tcpCheckBox.TabIndex = 4;

        tcpCheckBox.Text = "Telegram.Net over TCP";

        tcpCheckBox.UseVisualStyleBackColor = true;

        tcpCheckBox.CheckedChanged += (object sender, EventArgs e) =>
        {
            try
            {

                tcpGroupBox.Enabled = tcpCheckBox.Checked;

                modified = true;

            }
            catch (Exception ex)
            {
                BosMonErrorBox.Show(ex);
            }
        };


        tcpGroupBox.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);

        tcpGroupBox.Controls.Add(sslCheckBox);

        tcpGroupBox.Controls.Add(processingGroupBox);

        tcpGroupBox.Controls.Add(mqttGroupBox);

        tcpGroupBox.Controls.Add(portTextBox);

        tcpGroupBox.Controls.Add(serverLabel);

        tcpGroupBox.Controls.Add(serverTextBox);

        tcpGroupBox.Controls.Add(portLabel);

        tcpGroupBox.Enabled = false;

        tcpGroupBox.Location = new Point(3, 34);

        tcpGroupBox.Name = "m_tcpGroupBox";

        tcpGroupBox.Size = new Size(307, 209);

        tcpGroupBox.TabIndex = 5;

        tcpGroupBox.TabStop = false;


        sslCheckBox.AutoSize = true;

        sslCheckBox.Location = new Point(15, 51);

        sslCheckBox.Name = "m_mqttSslCheckBox";

        sslCheckBox.Size = new Size(156, 17);

        sslCheckBox.TabIndex = 15;

        sslCheckBox.Text = "SSL connection (MQTT only)";

        sslCheckBox.UseVisualStyleBackColor = true;

        sslCheckBox.CheckedChanged += SslCheckedChanged;


        processingGroupBox.Controls.Add(groupingCheckBox);

        processingGroupBox.Controls.Add(rangeAlarmSettingsButton);

        processingGroupBox.Controls.Add(rangeAlarmCheckBox);

        processingGroupBox.Controls.Add(groupingSettingsButton);

        processingGroupBox.Location = new Point(6, 114);

        processingGroupBox.Name = "m_telegramProcessing";

        processingGroupBox.Size = new Size(295, 88);

        processingGroupBox.TabIndex = 27;

        processingGroupBox.TabStop = false;

        processingGroupBox.Text = "Processing";


        groupingCheckBox.AutoSize = true;

        groupingCheckBox.Location = new Point(8, 23);

        groupingCheckBox.Name = "m_bosTelegram";

        groupingCheckBox.Size = new Size(140, 17);

        groupingCheckBox.TabIndex = 22;

        groupingCheckBox.Text = "Bos-Telegram group information";

        groupingCheckBox.UseVisualStyleBackColor = true;

        groupingCheckBox.CheckedChanged += GroupingCheckedChanged;


        rangeAlarmSettingsButton.Enabled = false;

        rangeAlarmSettingsButton.Location = new Point(188, 48);

        rangeAlarmSettingsButton.Name = "m_alarmSettings";

        rangeAlarmSettingsButton.Size = new Size(78, 23);

        rangeAlarmSettingsButton.TabIndex = 25;

        rangeAlarmSettingsButton.Text = "Settings...";

        rangeAlarmSettingsButton.UseVisualStyleBackColor = true;

        rangeAlarmSettingsButton.Click += RangeAlarmSettingsClick;


        rangeAlarmCheckBox.AutoSize = true;

        rangeAlarmCheckBox.Location = new Point(8, 52);

        rangeAlarmCheckBox.Name = "m_rangeAlarm";

        rangeAlarmCheckBox.Size = new Size(149, 17);

        rangeAlarmCheckBox.TabIndex = 23;

        rangeAlarmCheckBox.Text = "Telegram range filter";

        rangeAlarmCheckBox.UseVisualStyleBackColor = true;

        rangeAlarmCheckBox.CheckedChanged += RangeAlarmCheckedChanged;


        groupingSettingsButton.Enabled = false;

        groupingSettingsButton.Location = new Point(188, 19);

        groupingSettingsButton.Name = "m_bosTelegSettings";

        groupingSettingsButton.Size = new Size(78, 23);

        groupingSettingsButton.TabIndex = 24;

        groupingSettingsButton.Text = "Settings...";

        groupingSettingsButton.UseVisualStyleBackColor = true;

        groupingSettingsButton.Click += GroupingSettingsClick;


        mqttGroupBox.Controls.Add(mqttPasswordTextBox);

        mqttGroupBox.Controls.Add(mqttPasswordLabel);

        mqttGroupBox.Enabled = false;

        mqttGroupBox.Location = new Point(6, 53);

        mqttGroupBox.Name = "m_mqttGroup";

        mqttGroupBox.Size = new Size(295, 55);

        mqttGroupBox.TabIndex = 16;

        mqttGroupBox.TabStop = false;


        mqttPasswordTextBox.Location = new Point(89, 19);

        mqttPasswordTextBox.Name = "m_mqttPasswordTextBox";

        mqttPasswordTextBox.Size = new Size(100, 20);

        mqttPasswordTextBox.TabIndex = 18;

        mqttPasswordTextBox.UseSystemPasswordChar = true;

        mqttPasswordTextBox.TextChanged += PasswordTextChanged;


        mqttPasswordLabel.AutoSize = true;

        mqttPasswordLabel.Location = new Point(30, 22);

        mqttPasswordLabel.Name = "m_mqttPassordLbl";

        mqttPasswordLabel.Size = new Size(53, 13);

        mqttPasswordLabel.TabIndex = 17;

        mqttPasswordLabel.Text = "Password:";


        portTextBox.Location = new Point(213, 23);

        portTextBox.Name = "m_portTextBox";

        portTextBox.Size = new Size(50, 20);

        portTextBox.TabIndex = 13;

        portTextBox.TextChanged += PortTextChanged;


        serverLabel.AutoSize = true;

        serverLabel.Location = new Point(6, 26);

        serverLabel.Name = "m_ipLbl";

        serverLabel.Size = new Size(41, 13);

        serverLabel.TabIndex = 10;

        serverLabel.Text = "Server:";


        serverTextBox.Location = new Point(51, 23);

        serverTextBox.Name = "m_ipTextBox";

        serverTextBox.Size = new Size(126, 20);

        serverTextBox.TabIndex = 11;

        serverTextBox.TextChanged += ServerTextChanged;


        portLabel.AutoSize = true;

        portLabel.Location = new Point(183, 26);

        portLabel.Name = "m_portLbl";

        portLabel.Size = new Size(29, 13);

        portLabel.TabIndex = 12;

        portLabel.Text = "Port:";


        cancelButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);

        cancelButton.DialogResult = DialogResult.Cancel;

        cancelButton.Location = new Point(235, 249);

        cancelButton.Name = "m_cancelBtn";

        cancelButton.Size = new Size(75, 23);

        cancelButton.TabIndex = 23;

        cancelButton.Text = "Cancel";

        cancelButton.UseVisualStyleBackColor = true;

        cancelButton.Click += CancelButtonClick;


        okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);

        okButton.Location = new Point(154, 249);

        okButton.Name = "m_OkBtn";

        okButton.Size = new Size(75, 23);

        okButton.TabIndex = 22;

        okButton.Text = "Apply";

        okButton.UseVisualStyleBackColor = true;

        okButton.Click += OkButtonClick;


        base.AcceptButton = okButton;

        base.AutoScaleDimensions = new SizeF(6f, 13f);

        base.AutoScaleMode = AutoScaleMode.Font;

        base.CancelButton = cancelButton;

        base.ClientSize = new Size(312, 274);

        base.Controls.Add(cancelButton);

        base.Controls.Add(okButton);

        base.Controls.Add(tcpCheckBox);

        base.Controls.Add(tcpGroupBox);

        base.Controls.Add(nameTextBox);

        base.Controls.Add(nameLabel);

        base.FormBorderStyle = FormBorderStyle.FixedDialog;

        base.MaximizeBox = false;

        base.MinimizeBox = false;

        base.Name = "IOProvider";

        base.ShowIcon = false;

        base.ShowInTaskbar = false;

        base.StartPosition = FormStartPosition.CenterParent;

        base.Text = "TelegramNet Server";

        base.Load += FormLoaded;

        tcpGroupBox.ResumeLayout(false);

        tcpGroupBox.PerformLayout();

        processingGroupBox.ResumeLayout(false);

        processingGroupBox.PerformLayout();

        mqttGroupBox.ResumeLayout(false);

        mqttGroupBox.PerformLayout();

        base.ResumeLayout(false);

        base.PerformLayout();

    }

}
