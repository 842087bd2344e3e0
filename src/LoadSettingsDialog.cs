/*
 * A modal Windows Forms dialog that edits one MonitorSettingsTemplate: connection, output path,
 * credentials, load mode and range alarm. The constructor keeps the template and clones its
 * range-alarm configuration, and the Load event copies the values into the controls. Every input
 * handler sets a shared dirty flag. OK runs the connection, output-path and credential checks,
 * then either builds a fresh template (DialogResult.OK) or leaves the original alone
 * (DialogResult.Ignore); GetSettings returns whichever template is current. Opening the
 * output-path drop-down sends an asynchronous HTTP request, and the items in its XML reply are
 * marshalled back to the UI thread to fill the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using BosMon.Gui;
using BosMon.Utils;
using DemodWaveBML.Gui;
using DemodWaveBML.RangeAlarm;

internal sealed class LoadSettingsDialog : Form
{
    /// <summary>
    /// The template passed in. SaveSettings replaces it with a newly built one, so GetSettings
    /// returns the edited copy only after OK with changes; otherwise it returns the caller's
    /// object.
    /// </summary>
    private MonitorSettingsTemplate settings;
    
    /// <summary>
    /// The range alarm's Enabled flag as read in LoadSettings. OnCancelClick writes it back onto
    /// the clone to undo checkbox toggles.
    /// </summary>
    private bool rangeAlarmEnabled;

    /// <summary>
    /// A clone, so toggling or editing the range alarm touches only this copy until SaveSettings
    /// imports it into the new template.
    /// </summary>
    private RangeAlarmConfiguration rangeAlarmConfiguration;
    
    /// <summary>
    /// Dirty flag set by the change handlers. LoadSettings trips them while filling controls, so
    /// the Load handler clears it afterwards.
    /// </summary>
    private bool changed;

    /// <summary>
    /// Last accepted non-negative hour count. It is updated only when the text box is left, and
    /// SaveSettings uses this value rather than the raw text.
    /// </summary>
    private int hourCount;
    
    /// <summary>
    /// Last accepted non-negative history limit, kept the same way as hourCount by
    /// OnHistoryLimitLeave.
    /// </summary>
    private int historyLimit;

    private IContainer components;
    private TextBox nameTextBox;
    private Label nameLabel;
    private CheckBox enabledCheckBox;
    private GroupBox settingsGroupBox;
    private Panel settingsPanel;
    private CheckBox proxyCheckBox;
    private CheckBox reloadCheckBox;
    private GroupBox loadGroupBox;
    private TextBox hourCountTextBox;
    private RadioButton allRadioButton;
    private RadioButton hoursRadioButton;
    private Label hourCountLabel;
    private Label historyLimitLabel;
    private TextBox historyLimitTextBox;
    private RadioButton linesRadioButton;
    private ComboBox outputPathComboBox;
    private CheckBox httpsCheckBox;
    private CheckBox authenticationCheckBox;
    private GroupBox credentialsGroupBox;
    private TextBox secretTextBox;
    private TextBox userNameTextBox;
    private Label secretLabel;
    private Label userNameLabel;
    private Label outputPathLabel;
    private TextBox portTextBox;
    private TextBox hostTextBox;
    private Label portLabel;
    private Label hostLabel;
    private Button cancelButton;
    private Button okButton;
    private Label modeLabel;
    private ComboBox modeComboBox;
    private GroupBox rangeAlarmGroupBox;
    private Button rangeAlarmButton;
    private CheckBox rangeAlarmCheckBox;

    /// <summary>
    /// Lets OnResponse, which runs off the UI thread, hand the parsed item list to FillOutputPaths
    /// through BeginInvoke.
    /// </summary>
    private delegate void ItemsCallback(string[] items);

    public LoadSettingsDialog(MonitorSettingsTemplate settings)
    {
        // Controls must exist before the clone is taken and before the extra handlers below are
        // attached.
        InitializeComponent();
        this.settings = settings;
        rangeAlarmConfiguration = (RangeAlarmConfiguration)settings.GetRangeAlarmConfiguration().Clone();
        
        // Verknüpfe Ereignisse
        this.nameTextBox.TextChanged += OnInputChanged;
        // These subscriptions come on top of the handlers wired in InitializeComponent.
        // OnInputChanged only sets the flag, so a control reaching it more than once has no
        // further effect.
        this.enabledCheckBox.CheckedChanged += OnInputChanged;
        this.hostTextBox.TextChanged += OnInputChanged;
        this.portTextBox.TextChanged += OnInputChanged;
        this.outputPathComboBox.TextChanged += OnInputChanged;
        this.httpsCheckBox.CheckedChanged += OnInputChanged;
        this.proxyCheckBox.CheckedChanged += OnInputChanged;
        this.reloadCheckBox.CheckedChanged += OnInputChanged;
        this.allRadioButton.CheckedChanged += OnInputChanged;
        this.linesRadioButton.CheckedChanged += OnInputChanged;
        this.hoursRadioButton.CheckedChanged += OnInputChanged;
        this.hourCountTextBox.TextChanged += OnInputChanged;
        this.historyLimitTextBox.TextChanged += OnInputChanged;
        this.authenticationCheckBox.CheckedChanged += OnInputChanged;
        this.userNameTextBox.TextChanged += OnInputChanged;
        this.portTextBox.TextChanged += OnInputChanged;
        this.modeComboBox.TextChanged += OnInputChanged;
    }

    /// <summary>
    /// Liefert die Konfiguration nach Verändern im Dialog.
    /// </summary>
    ///
    public MonitorSettingsTemplate GetSettings()
    {
        // Returns the original template unless SaveSettings ran, in which case it returns the
        // newly built one.
        return settings;
    }

    /// <summary>
    /// Setzt die Auswahl für den Modus.
    /// </summary>
    ///
    private void ShowMode()
    {
        // Index 1 means TCP and any other mode shows index 0. This relies on the item order set in
        // InitializeComponent.
        ChannelBase.AlarmState mode = settings.GetMode();
        if (mode == ChannelBase.AlarmState.TCP)
        {
            modeComboBox.SelectedIndex = 1;
            return;
        }
        modeComboBox.SelectedIndex = 0;
    }

    private void SaveMode(MonitorSettingsTemplate target)
    {
        // Reverse of ShowMode: index 1 gives TCP, and index 0 or no selection (-1) gives UDP.
        if (modeComboBox.SelectedIndex == 1)
        {
            target.SetMode(ChannelBase.AlarmState.TCP);
        }
        else
        {
            target.SetMode(ChannelBase.AlarmState.UDP);
        }
    }

    /// <summary>
    /// Setzt für die Auswahl LoadMode.
    /// </summary>
    ///
    private void ShowLoadMode()
    {
        // A mode outside the three handled cases leaves all three radio buttons unchecked.
        switch (this.settings.GetLoadMode())
        {
            default:
                break;
            case MonitorSettingsTemplate.LOAD_MODES.ALL:
                this.allRadioButton.Checked = true;
                return;
            case MonitorSettingsTemplate.LOAD_MODES.HOURS:
                this.hoursRadioButton.Checked = true;
                return;
            case MonitorSettingsTemplate.LOAD_MODES.LINES:
                this.linesRadioButton.Checked = true;
                return;
        }
    }

    private void SaveLoadMode(MonitorSettingsTemplate target)
    {
        // target is a fresh template, so the mode is set only when it differs from that template's
        // default. If no radio button is checked, the default stays.
        if (allRadioButton.Checked && target.GetLoadMode() != MonitorSettingsTemplate.LOAD_MODES.ALL)
        {
            target.SetLoadMode(MonitorSettingsTemplate.LOAD_MODES.ALL);
            return;
        }
        if (hoursRadioButton.Checked && target.GetLoadMode() != MonitorSettingsTemplate.LOAD_MODES.HOURS)
        {
            target.SetLoadMode(MonitorSettingsTemplate.LOAD_MODES.HOURS);
            return;
        }
        if (linesRadioButton.Checked && target.GetLoadMode() != MonitorSettingsTemplate.LOAD_MODES.LINES)
        {
            target.SetLoadMode(MonitorSettingsTemplate.LOAD_MODES.LINES);
        }
    }

    /// <summary>
    /// Liest die Konfiguration in Dialog ein.
    /// </summary>
    ///
    private void LoadSettings()
    {
        // Each assignment raises the controls' change events. Checkbox assignments also enable
        // their group boxes through the CheckedChanged handlers, but only when the value actually
        // differs from the designer's unchecked state.
        this.nameTextBox.Text = this.settings.GetLabel();
        MonitorSettingsTemplate current = this.settings;
        this.enabledCheckBox.Checked = current.IsEnabled();
        this.hostTextBox.Text = current.GetHost();
        this.portTextBox.Text = current.GetPort().ToString();
        this.httpsCheckBox.Checked = current.GetSecure();
        this.outputPathComboBox.Text = current.GetOutputPath();
        this.authenticationCheckBox.Checked = current.GetAuthenticationEnabled();
        this.proxyCheckBox.Checked = current.GetProxyEnabled();
        this.userNameTextBox.Text = current.GetUserName();
        this.secretTextBox.Text = current.GetStoredSecret();
        this.ShowLoadMode();
        this.ShowMode();
        this.reloadCheckBox.Checked = current.GetReloadOnChange();
        // The field is set before the text because the Leave handler restores the text from this
        // field on bad input.
        this.hourCount = current.GetHourCount();
        this.hourCountTextBox.Text = this.hourCount.ToString();
        this.historyLimit = current.GetHistoryLimit();
        this.historyLimitTextBox.Text = this.historyLimit.ToString();
        // Setting the checkbox fires OnRangeAlarmCheckedChanged, which enables the button and
        // writes the same value back to the clone.
        rangeAlarmEnabled = (this.rangeAlarmCheckBox.Checked = this.rangeAlarmConfiguration.Enabled);
    }

    /// <summary>
    /// Überträgt Eingaben aus Dialog in Konfiguration.
    /// </summary>
    ///
    private bool SaveSettings()
    {
        // Build a fresh template instead of editing the original, so that a failed or cancelled
        // save leaves the caller's settings intact. Only the id, key and the values the dialog does
        // not show (auto-reload and the timeouts) are carried over from the original.
        MonitorSettingsTemplate target = new MonitorSettingsTemplate();
        // With no original template, id, last-seen, auto-reload and timeouts keep the new
        // template's defaults.
        if (settings != null)
        {
            target.SetUniqueId(settings.GetUniqueId());
            target.SetLastSeen(settings.GetLastSeen());
            target.SetAutoReload(settings.GetAutoReload());
            target.SetTimeoutMs(settings.GetTimeoutMs());
            target.SetIdleTimeoutMs(settings.GetIdleTimeoutMs());
        }
        if (rangeAlarmConfiguration != null)
        {
            // Copies the clone, including any edits from the range-alarm dialog, into the new
            // template's own configuration.
            target.GetRangeAlarmConfiguration().Import(rangeAlarmConfiguration);
        }
        target.SetEnabled(enabledCheckBox.Checked);
        target.SetLabel(nameTextBox.Text);
        target.SetSecure(httpsCheckBox.Checked);
        target.SetHost(hostTextBox.Text);
        // This throws on non-numeric text. OnOkClick validates the port through CheckConnection
        // first, and any exception ends in its catch.
        target.SetPort(System.Convert.ToInt32(portTextBox.Text));
        target.SetAuthenticationEnabled(authenticationCheckBox.Checked);
        target.SetUserName(userNameTextBox.Text);
        target.SetStoredSecret(secretTextBox.Text);
        target.SetOutputPath(outputPathComboBox.Text);
        target.SetProxyEnabled(proxyCheckBox.Checked);
        target.SetReloadOnChange(reloadCheckBox.Checked);
        // Uses the validated fields, not the text boxes, so text that was never committed by
        // leaving the box is not saved.
        target.SetHourCount(hourCount);
        target.SetHistoryLimit(historyLimit);
        this.SaveLoadMode(target);
        this.SaveMode(target);
        // The swap happens only after every setter succeeded, so an exception above leaves
        // settings pointing at the original.
        this.settings = target;
        return true;
    }

    /// <summary>
    /// Prüft ob in Reiter Verbindung erforderliche Eingaben vorliegen.
    /// </summary>
    ///
    private bool CheckHostAndPort(TextBox host, TextBox port)
    {
        // Checks run in order: empty host, empty port, then a port that is non-numeric or not
        // positive. The first failure shows its message, focuses the box and returns false.
        if (string.IsNullOrEmpty(host.Text))
        {
            BosMonMessageBox.Show(StringTable.GetString(-1719600124), StringTable.GetString(-1719600119));
            host.Focus();
            return false;
        }
        if (string.IsNullOrEmpty(port.Text))
        {
            BosMonMessageBox.Show(StringTable.GetString(-1719600015), StringTable.GetString(-1719600119));
            port.Focus();
            return false;
        }
        bool result = true;
        try
        {
            // Example: "8080" passes. "0" and "-5" fail the comparison. "abc" (FormatException)
            // and "99999999999" (OverflowException) throw and are treated the same way.
            if (System.Convert.ToInt32(port.Text) <= 0)
            {
                result = false;
            }
        }
        catch (Exception)
        {
            result = false;
        }
        if (!result)
        {
            BosMonMessageBox.Show(StringTable.GetString(-1719599954), StringTable.GetString(-1719600119));
            port.Focus();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Prüft die Eingaben für die Verbindung.
    /// </summary>
    ///
    private bool CheckConnection()
    {
        // Validates the connection tab's host and port boxes, and is reused by both OK and the
        // drop-down request.
        return CheckHostAndPort(this.hostTextBox, this.portTextBox);
    }

    /// <summary>
    /// Prüft ob eine Auswahl in der Box vorliegt.
    /// </summary>
    ///
    private bool CheckOutputPath()
    {
        // Only emptiness is checked. The combo box is not a drop-down list, so any typed text
        // passes.
        if (!string.IsNullOrEmpty(this.outputPathComboBox.Text))
        {
            return true;
        }
        BosMonMessageBox.Show(StringTable.GetString(-1719599983), StringTable.GetString(-1719600119));
        outputPathComboBox.Focus();
        return false;
    }

    /// <summary>
    /// Prüft die Eingabe, wenn die Checkbox aktiviert ist.
    /// </summary>
    ///
    private bool CheckCredentials()
    {
        // A user name is required only while the checkbox is ticked. The secret may be empty.
        if (!this.authenticationCheckBox.Checked || !string.IsNullOrEmpty(this.userNameTextBox.Text))
        {
            return true;
        }
        BosMonMessageBox.Show(StringTable.GetString(-1719599921), StringTable.GetString(-1719600119));
        this.userNameTextBox.Focus();
        return false;
    }

    /// <summary>
    /// Fügt die empfangenen Einträge zur Box hinzu.
    /// </summary>
    ///
    private void FillOutputPaths(string[] items)
    {
        // Clear first so each reply replaces the previous list. EndUpdate sits in finally so the
        // box resumes painting even if adding fails.
        this.outputPathComboBox.BeginUpdate();
        try
        {
            this.outputPathComboBox.Items.Clear();
            foreach (string text in items)
            {
                this.outputPathComboBox.Items.Add(text);
            }
        }
        finally
        {
            this.outputPathComboBox.EndUpdate();
        }
    }

    /// <summary>
    /// Completion callback of BeginGetResponse, which runs on a worker thread rather than the UI
    /// thread. Any failure (network, HTTP error status, malformed XML) is only logged, and the list
    /// stays as RequestOutputPaths cleared it.
    /// </summary>
    private void OnResponse(IAsyncResult result)
    {
        try
        {
            List<string> list = new List<string>();
            // The request object was passed as the async state, which is what lets EndGetResponse
            // be called here.
            WebResponse webResponse = ((HttpWebRequest)result.AsyncState).EndGetResponse(result);
            using (Stream stream = webResponse.GetResponseStream())
            {
                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched
                // while loading.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(stream);
                foreach (XmlNode parent in xmlDocument.GetElementsByTagName(StringTable.GetString(-1719599814)))
                {
                    foreach (XmlNode xmlNode in parent.ChildNodes)
                    {
                        // Only direct children with the given name are collected, keeping first
                        // occurrence order. Example: children "a", "a", "b" give ["a", "b"].
                        if (xmlNode.Name == StringTable.GetString(-1719599820) && !list.Contains(xmlNode.InnerText))
                        {
                            list.Add(xmlNode.InnerText);
                        }
                    }
                }
            }
            // The stream is already disposed by the using block; this releases the response
            // itself.
            webResponse.Close();
            // Controls may only be touched on the UI thread, so the fill is posted there without
            // blocking this thread. The array is wrapped in object[] so it arrives as the single
            // items argument instead of being spread as the argument list.
            base.BeginInvoke(new ItemsCallback(FillOutputPaths), new object[]
            {
                list.ToArray()
            });
        }
        catch (Exception ex)
        {
            BosMonLog.WriteLine(LogSeverity.Warning, StringTable.GetString(-1719601845), StringTable.GetString(-1719599871), StringTable.GetString(-1719599766) + ex.Message);
        }
    }

    private void RequestOutputPaths()
    {
        // Cleared before validation, so a failed check leaves the drop-down empty.
        this.outputPathComboBox.Items.Clear();
        if (!this.CheckConnection())
        {
            return;
        }
        // The port text has just been validated as a positive integer. The HTTPS checkbox picks the
        // address prefix, and the mode index (0 or 1) picks the path segment.
        HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create((this.httpsCheckBox.Checked ? StringTable.GetString(-1719599754) : StringTable.GetString(-1719599772)) + this.hostTextBox.Text + StringTable.GetString(-1719599801) + this.portTextBox.Text + (this.modeComboBox.SelectedIndex == 0 ? StringTable.GetString(-1719599712) : StringTable.GetString(-1719599777)) + StringTable.GetString(-1719599690));
        if (this.authenticationCheckBox.Checked)
        {
            // The user name and secret are joined with the same separator string used between host
            // and port. They are then Base64-encoded from the system default encoding and sent
            // with a prefix in a request header.
            string text = this.userNameTextBox.Text + StringTable.GetString(-1719599801) + this.secretTextBox.Text;
            text = Convert.ToBase64String(Encoding.Default.GetBytes(text));
            httpWebRequest.Headers[StringTable.GetString(-1719599739)] = StringTable.GetString(-1719599639) + text;
        }
        // Returns at once, and results arrive later in OnResponse.
        httpWebRequest.BeginGetResponse(new AsyncCallback(this.OnResponse), httpWebRequest);
    }

    /// <summary>
    /// Wird beim anzeigen aufgerufen.
    /// </summary>
    ///
    private void LoadSettingsDialog_Load(object sender, EventArgs e)
    {
        try
        {
            // With no settings the controls keep their designer defaults. changed is cleared last
            // because LoadSettings just raised every change handler.
            if (settings != null)
            {
                LoadSettings();
                nameTextBox.SelectAll();
                changed = false;
            }
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    /// <summary>
    /// Ereignis tritt auf nachdem in TextEingabe für die Zeit eine Zahl eingegeben wurde.
    /// </summary>
    ///
    private void OnHourCountLeave(object sender, EventArgs e)
    {
        // A negative value is turned into a FormatException so one catch handles it. On any
        // failure the text reverts to the last good value and is reselected. Example: typing "-3"
        // when the field holds 24 shows the message and puts "24" back.
        try
        {
            int value = System.Convert.ToInt32(this.hourCountTextBox.Text);
            if (value < 0)
            {
                throw new System.FormatException();
            }
            this.hourCount = value;
        }
        catch (Exception)
        {
            BosMonMessageBox.Show(StringTable.GetString(-1719599644), StringTable.GetString(-1719600119));
            this.hourCountTextBox.Text = this.hourCount.ToString();
            this.hourCountTextBox.Focus();
            this.hourCountTextBox.SelectAll();
        }
    }

    /// <summary>
    /// Ereignis tritt auf nachdem in TextEingabe eine Zahl eingegeben wurde.
    /// </summary>
    ///
    private void OnHistoryLimitLeave(object sender, EventArgs e)
    {
        // Same as OnHourCountLeave, but only parse-type exceptions show the input message; any
        // other exception goes to the error box.
        try
        {
            int value = Convert.ToInt32(this.historyLimitTextBox.Text);
            if (value < 0)
            {
                throw new FormatException();
            }
            this.historyLimit = value;
        }
        catch (Exception ex)
        {
            if (ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                BosMonMessageBox.Show(StringTable.GetString(-1719599644), StringTable.GetString(-1719600119));
                this.historyLimitTextBox.Text = this.historyLimit.ToString();
                this.historyLimitTextBox.Focus();
                this.historyLimitTextBox.SelectAll();
            }
            else
            {
                BosMonErrorBox.Show(ex);
            }
        }
    }

    /// <summary>
    /// Ereignis tritt auf nachdem TextEingabe geändert wurde.
    /// </summary>
    ///
    private void OnInputChanged(object sender, EventArgs e)
    {
        // Shared handler attached in the constructor; it has the same effect as the designer-wired
        // per-control handlers below.
        changed = true;
    }

    /// <summary>
    /// Wenn der YES Button gedrückt wird.
    /// </summary>
    ///
    private void OnOkClick(object sender, EventArgs e)
    {
        try
        {
            // Short-circuit order means only the first failing check shows its message and takes
            // focus.
            if (!this.CheckConnection() || !this.CheckOutputPath() || !this.CheckCredentials())
            {
                return;
            }
            // Without changes, nothing is rebuilt, the result is Ignore, and GetSettings keeps
            // returning the original template.
            if (this.changed)
            {
                if (!this.SaveSettings())
                {
                    return;
                }
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                this.DialogResult = DialogResult.Ignore;
            }
            Close();
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    /// <summary>
    /// Wenn der No Button gedrückt wird.
    /// </summary>
    ///
    private void OnCancelClick(object sender, EventArgs e)
    {
        try
        {
            // Undoes checkbox toggles on the clone. The original configuration was never touched.
            rangeAlarmConfiguration.Enabled = rangeAlarmEnabled;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    /// <summary>
    /// Vor Ausklappen der Box.
    /// </summary>
    ///
    private void OnOutputPathDropDown(object sender, EventArgs e)
    {
        try
        {
            // Each drop-down starts a new request. The list fills only when the reply arrives, so
            // it may still be empty while open.
            this.RequestOutputPaths();
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    /// <summary>
    /// Ereignis wenn in ComboBox eingegeben wird.
    /// </summary>
    ///
    private void OnOutputPathTextChanged(object sender, EventArgs e)
    {
        // Like the other one-line handlers below, only marks the dialog as changed.
        changed = true;
    }

    /// <summary>
    /// Wenn sich der Text im Domäne Textfeld ändert.
    /// </summary>
    ///
    private void OnHostTextChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    /// <summary>
    /// Ereignis wenn sich der Text im Textfeld ändert.
    /// </summary>
    ///
    private void OnPortTextChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    /// <summary>
    /// Wenn sich der Text in der Eingabe ändert.
    /// </summary>
    ///
    private void OnHistoryLimitTextChanged(object sender, EventArgs e)
    {
        this.changed = true;
    }

    /// <summary>
    /// Wenn sich der Text in der Eingabe ändert.
    /// </summary>
    ///
    private void OnHourCountTextChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    /// <summary>
    /// Ereignis wenn sich der Text im Textfeld ändert.
    /// </summary>
    ///
    private void OnUserNameTextChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    /// <summary>
    /// Ereignis wenn sich der Text im Password Textfeld ändert.
    /// </summary>
    ///
    private void OnSecretTextChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    /// <summary>
    /// Ereignis wenn sich die Auswahl ändert.
    /// </summary>
    ///
    private void OnAllCheckedChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    /// <summary>
    /// Ereignis wenn sich der Textinhalt im Textfeld ändert.
    /// </summary>
    ///
    private void OnHoursCheckedChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    /// <summary>
    /// Ereignis wenn sich der Textinhalt im Textfeld ändert.
    /// </summary>
    ///
    private void OnProxyCheckedChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    private void OnNameTextChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    private void OnEnabledCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // The whole settings group follows the enabled checkbox. The designer starts it
            // disabled.
            settingsGroupBox.Enabled = enabledCheckBox.Checked;
            changed = true;
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    private void OnReloadCheckedChanged(object sender, EventArgs e)
    {
        // The load-mode group is usable only while reload is ticked. The designer starts it
        // disabled.
        loadGroupBox.Enabled = reloadCheckBox.Checked;
        changed = true;
    }

    private void OnLinesCheckedChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    private void OnHttpsCheckedChanged(object sender, EventArgs e)
    {
        changed = true;
    }

    private void OnAuthenticationCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // Credentials can be typed only while authentication is ticked, matching the rule in
            // CheckCredentials.
            credentialsGroupBox.Enabled = authenticationCheckBox.Checked;
            changed = true;
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    /// <summary>
    /// Wenn die Checkbox geändert wird.
    /// </summary>
    ///
    private void OnRangeAlarmCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // The configure button is usable only while the checkbox is ticked. The clone is
            // written only when its flag actually differs.
            rangeAlarmButton.Enabled = rangeAlarmCheckBox.Checked;
            if (rangeAlarmConfiguration.Enabled != rangeAlarmCheckBox.Checked)
            {
                rangeAlarmConfiguration.Enabled = rangeAlarmCheckBox.Checked;
            }
            changed = true;
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    /// <summary>
    /// Wenn der Button geklickt wird.
    /// </summary>
    ///
    private void OnRangeAlarmButtonClick(object sender, EventArgs e)
    {
        try
        {
            using RangeAlarmDlg rangeAlarmDlg = new RangeAlarmDlg(rangeAlarmConfiguration);
            // On OK, the checkbox is re-synced from the clone's Enabled flag, and the change
            // handler then keeps the button state consistent.
            if (rangeAlarmDlg.ShowDialog() == DialogResult.OK)
            {
                rangeAlarmCheckBox.Checked = rangeAlarmConfiguration.Enabled;
                changed = true;
            }
        }
        catch (Exception ex)
        {
            BosMonErrorBox.Show(ex);
        }
    }

    protected override void Dispose(bool disposing)
    {
        // components holds designer-created non-control resources and may be null. Child controls
        // are disposed by the base class.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout with layout suspended until the end. The settings, load and credentials
    /// groups and the range-alarm button start disabled and are enabled by their checkboxes'
    /// handlers. The mode box is a two-item drop-down list whose item order ShowMode and SaveMode
    /// depend on, and AcceptButton and CancelButton map Enter and Escape to OK and Cancel.
    /// </summary>
    private void InitializeComponent()
    {
        this.nameTextBox = new TextBox();
        this.nameLabel = new Label();
        this.enabledCheckBox = new CheckBox();
        this.settingsGroupBox = new GroupBox();
        this.settingsPanel = new Panel();
        this.rangeAlarmGroupBox = new GroupBox();
        this.rangeAlarmButton = new Button();
        this.rangeAlarmCheckBox = new CheckBox();
        this.modeLabel = new Label();
        this.modeComboBox = new ComboBox();
        this.proxyCheckBox = new CheckBox();
        this.reloadCheckBox = new CheckBox();
        this.loadGroupBox = new GroupBox();
        this.hourCountTextBox = new TextBox();
        this.allRadioButton = new RadioButton();
        this.hoursRadioButton = new RadioButton();
        this.hourCountLabel = new Label();
        this.historyLimitLabel = new Label();
        this.historyLimitTextBox = new TextBox();
        this.linesRadioButton = new RadioButton();
        this.outputPathComboBox = new ComboBox();
        this.httpsCheckBox = new CheckBox();
        this.authenticationCheckBox = new CheckBox();
        this.credentialsGroupBox = new GroupBox();
        this.secretTextBox = new TextBox();
        this.userNameTextBox = new TextBox();
        this.secretLabel = new Label();
        this.userNameLabel = new Label();
        this.outputPathLabel = new Label();
        this.portTextBox = new TextBox();
        this.hostTextBox = new TextBox();
        this.portLabel = new Label();
        this.hostLabel = new Label();
        this.cancelButton = new Button();
        this.okButton = new Button();
        this.settingsGroupBox.SuspendLayout();
        this.settingsPanel.SuspendLayout();
        this.rangeAlarmGroupBox.SuspendLayout();
        this.loadGroupBox.SuspendLayout();
        this.credentialsGroupBox.SuspendLayout();
        this.SuspendLayout();
        // nameTextBox
        this.nameTextBox.Location = new Point(50, 3);
        this.nameTextBox.Name = StringTable.GetString(-1719599576);
        this.nameTextBox.Size = new Size(195, 20);
        this.nameTextBox.TabIndex = 5;
        this.nameTextBox.TextChanged += new EventHandler(this.OnNameTextChanged);
        // nameLabel
        this.nameLabel.AutoSize = true;
        this.nameLabel.Location = new Point(3, 6);
        this.nameLabel.Name = StringTable.GetString(-1719599559);
        this.nameLabel.Size = new Size(38, 13);
        this.nameLabel.TabIndex = 4;
        this.nameLabel.Text = StringTable.GetString(-1719599564);
        // enabledCheckBox
        this.enabledCheckBox.AutoSize = true;
        this.enabledCheckBox.Location = new Point(15, 26);
        this.enabledCheckBox.Name = StringTable.GetString(-1719599616);
        this.enabledCheckBox.Size = new Size(79, 17);
        this.enabledCheckBox.TabIndex = 6;
        this.enabledCheckBox.Text = StringTable.GetString(-1719599510);
        this.enabledCheckBox.UseVisualStyleBackColor = true;
        this.enabledCheckBox.CheckedChanged += new EventHandler(this.OnEnabledCheckedChanged);
        // settingsGroupBox
        this.settingsGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        this.settingsGroupBox.Controls.Add(this.settingsPanel);
        this.settingsGroupBox.Enabled = false;
        this.settingsGroupBox.Location = new Point(6, 29);
        this.settingsGroupBox.Name = StringTable.GetString(-1719599496);
        this.settingsGroupBox.Size = new Size(308, 433);
        this.settingsGroupBox.TabIndex = 7;
        this.settingsGroupBox.TabStop = false;
        // settingsPanel
        this.settingsPanel.Controls.Add(this.rangeAlarmGroupBox);
        this.settingsPanel.Controls.Add(this.modeLabel);
        this.settingsPanel.Controls.Add(this.modeComboBox);
        this.settingsPanel.Controls.Add(this.proxyCheckBox);
        this.settingsPanel.Controls.Add(this.reloadCheckBox);
        this.settingsPanel.Controls.Add(this.loadGroupBox);
        this.settingsPanel.Controls.Add(this.outputPathComboBox);
        this.settingsPanel.Controls.Add(this.httpsCheckBox);
        this.settingsPanel.Controls.Add(this.authenticationCheckBox);
        this.settingsPanel.Controls.Add(this.credentialsGroupBox);
        this.settingsPanel.Controls.Add(this.outputPathLabel);
        this.settingsPanel.Controls.Add(this.portTextBox);
        this.settingsPanel.Controls.Add(this.hostTextBox);
        this.settingsPanel.Controls.Add(this.portLabel);
        this.settingsPanel.Controls.Add(this.hostLabel);
        this.settingsPanel.Location = new Point(6, 19);
        this.settingsPanel.Name = StringTable.GetString(-1719599548);
        this.settingsPanel.Size = new Size(296, 408);
        this.settingsPanel.TabIndex = 6;
        // rangeAlarmGroupBox
        this.rangeAlarmGroupBox.Controls.Add(this.rangeAlarmButton);
        this.rangeAlarmGroupBox.Controls.Add(this.rangeAlarmCheckBox);
        this.rangeAlarmGroupBox.Location = new Point(3, 144);
        this.rangeAlarmGroupBox.Name = StringTable.GetString(-1719599446);
        this.rangeAlarmGroupBox.Size = new Size(290, 47);
        this.rangeAlarmGroupBox.TabIndex = 28;
        this.rangeAlarmGroupBox.TabStop = false;
        this.rangeAlarmGroupBox.Text = StringTable.GetString(-1719599430);
        // rangeAlarmButton
        this.rangeAlarmButton.Enabled = false;
        this.rangeAlarmButton.Location = new Point(204, 15);
        this.rangeAlarmButton.Name = StringTable.GetString(-1719599478);
        this.rangeAlarmButton.Size = new Size(78, 23);
        this.rangeAlarmButton.TabIndex = 25;
        this.rangeAlarmButton.Text = StringTable.GetString(-1719599470);
        this.rangeAlarmButton.UseVisualStyleBackColor = true;
        this.rangeAlarmButton.Click += new EventHandler(this.OnRangeAlarmButtonClick);
        // rangeAlarmCheckBox
        this.rangeAlarmCheckBox.AutoSize = true;
        this.rangeAlarmCheckBox.Location = new Point(10, 19);
        this.rangeAlarmCheckBox.Name = StringTable.GetString(-1719599386);
        this.rangeAlarmCheckBox.Size = new Size(149, 17);
        this.rangeAlarmCheckBox.TabIndex = 23;
        this.rangeAlarmCheckBox.Text = StringTable.GetString(-1719599409);
        this.rangeAlarmCheckBox.UseVisualStyleBackColor = true;
        this.rangeAlarmCheckBox.CheckedChanged += new EventHandler(this.OnRangeAlarmCheckedChanged);
        // modeLabel
        this.modeLabel.AutoSize = true;
        this.modeLabel.Location = new Point(18, 41);
        this.modeLabel.Name = StringTable.GetString(-1719599314);
        this.modeLabel.Size = new Size(51, 13);
        this.modeLabel.TabIndex = 18;
        this.modeLabel.Text = StringTable.GetString(-1719599303);
        // modeComboBox
        this.modeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        this.modeComboBox.FormattingEnabled = true;
        this.modeComboBox.Items.AddRange(new object[]
        {
            StringTable.GetString(-1719599351),
            StringTable.GetString(-1719599331)
        });
        this.modeComboBox.Location = new Point(73, 38);
        this.modeComboBox.Name = StringTable.GetString(-1719599258);
        this.modeComboBox.Size = new Size(126, 21);
        this.modeComboBox.TabIndex = 17;
        // proxyCheckBox
        this.proxyCheckBox.AutoSize = true;
        this.proxyCheckBox.Location = new Point(73, 121);
        this.proxyCheckBox.Name = StringTable.GetString(-1719599295);
        this.proxyCheckBox.Size = new Size(208, 17);
        this.proxyCheckBox.TabIndex = 16;
        this.proxyCheckBox.Text = StringTable.GetString(-1719599274);
        this.proxyCheckBox.UseVisualStyleBackColor = true;
        this.proxyCheckBox.CheckedChanged += new EventHandler(this.OnProxyCheckedChanged);
        // reloadCheckBox
        this.reloadCheckBox.AutoSize = true;
        this.reloadCheckBox.Location = new Point(13, 196);
        this.reloadCheckBox.Name = StringTable.GetString(-1719599220);
        this.reloadCheckBox.Size = new Size(144, 17);
        this.reloadCheckBox.TabIndex = 12;
        this.reloadCheckBox.Text = StringTable.GetString(-1719599209);
        this.reloadCheckBox.UseVisualStyleBackColor = true;
        this.reloadCheckBox.CheckedChanged += new EventHandler(this.OnReloadCheckedChanged);
        // loadGroupBox
        this.loadGroupBox.Controls.Add(this.hourCountTextBox);
        this.loadGroupBox.Controls.Add(this.allRadioButton);
        this.loadGroupBox.Controls.Add(this.hoursRadioButton);
        this.loadGroupBox.Controls.Add(this.hourCountLabel);
        this.loadGroupBox.Controls.Add(this.historyLimitLabel);
        this.loadGroupBox.Controls.Add(this.historyLimitTextBox);
        this.loadGroupBox.Controls.Add(this.linesRadioButton);
        this.loadGroupBox.Enabled = false;
        this.loadGroupBox.Location = new Point(3, 198);
        this.loadGroupBox.Name = StringTable.GetString(-1719599113);
        this.loadGroupBox.Size = new Size(290, 91);
        this.loadGroupBox.TabIndex = 15;
        this.loadGroupBox.TabStop = false;
        // hourCountTextBox
        this.hourCountTextBox.Location = new Point(103, 66);
        this.hourCountTextBox.Name = StringTable.GetString(-1719599142);
        this.hourCountTextBox.Size = new Size(52, 20);
        this.hourCountTextBox.TabIndex = 17;
        this.hourCountTextBox.TextChanged += new EventHandler(this.OnHourCountTextChanged);
        this.hourCountTextBox.Leave += new EventHandler(this.OnHourCountLeave);
        // allRadioButton
        this.allRadioButton.AutoSize = true;
        this.allRadioButton.Location = new Point(6, 20);
        this.allRadioButton.Name = StringTable.GetString(-1719601120);
        this.allRadioButton.Size = new Size(113, 17);
        this.allRadioButton.TabIndex = 13;
        this.allRadioButton.TabStop = true;
        this.allRadioButton.Text = StringTable.GetString(-1719601144);
        this.allRadioButton.UseVisualStyleBackColor = true;
        this.allRadioButton.CheckedChanged += new EventHandler(this.OnAllCheckedChanged);
        // hoursRadioButton
        this.hoursRadioButton.AutoSize = true;
        this.hoursRadioButton.Location = new Point(6, 66);
        this.hoursRadioButton.Name = StringTable.GetString(-1719601130);
        this.hoursRadioButton.Size = new Size(100, 17);
        this.hoursRadioButton.TabIndex = 15;
        this.hoursRadioButton.TabStop = true;
        this.hoursRadioButton.Text = StringTable.GetString(-1719601028);
        this.hoursRadioButton.UseVisualStyleBackColor = true;
        this.hoursRadioButton.CheckedChanged += new EventHandler(this.OnHoursCheckedChanged);
        // hourCountLabel
        this.hourCountLabel.AutoSize = true;
        this.hourCountLabel.Location = new Point(161, 70);
        this.hourCountLabel.Name = StringTable.GetString(-1719601083);
        this.hourCountLabel.Size = new Size(47, 13);
        this.hourCountLabel.TabIndex = 19;
        this.hourCountLabel.Text = StringTable.GetString(-1719600980);
        // historyLimitLabel
        this.historyLimitLabel.AutoSize = true;
        this.historyLimitLabel.Location = new Point(161, 45);
        this.historyLimitLabel.Name = StringTable.GetString(-1719600962);
        this.historyLimitLabel.Size = new Size(46, 13);
        this.historyLimitLabel.TabIndex = 18;
        this.historyLimitLabel.Text = StringTable.GetString(-1719602569);
        // historyLimitTextBox
        this.historyLimitTextBox.Location = new Point(103, 43);
        this.historyLimitTextBox.Name = StringTable.GetString(-1719601019);
        this.historyLimitTextBox.Size = new Size(52, 20);
        this.historyLimitTextBox.TabIndex = 16;
        this.historyLimitTextBox.TextChanged += new EventHandler(this.OnHistoryLimitTextChanged);
        this.historyLimitTextBox.Leave += new EventHandler(this.OnHistoryLimitLeave);
        // linesRadioButton
        this.linesRadioButton.AutoSize = true;
        this.linesRadioButton.Location = new Point(6, 43);
        this.linesRadioButton.Name = StringTable.GetString(-1719600925);
        this.linesRadioButton.Size = new Size(100, 17);
        this.linesRadioButton.TabIndex = 14;
        this.linesRadioButton.TabStop = true;
        this.linesRadioButton.Text = StringTable.GetString(-1719601028);
        this.linesRadioButton.UseVisualStyleBackColor = true;
        this.linesRadioButton.CheckedChanged += new EventHandler(this.OnLinesCheckedChanged);
        // outputPathComboBox
        this.outputPathComboBox.FormattingEnabled = true;
        this.outputPathComboBox.Location = new Point(73, 65);
        this.outputPathComboBox.Name = StringTable.GetString(-1719600951);
        this.outputPathComboBox.Size = new Size(126, 21);
        this.outputPathComboBox.TabIndex = 11;
        this.outputPathComboBox.DropDown += new EventHandler(this.OnOutputPathDropDown);
        this.outputPathComboBox.TextChanged += new EventHandler(this.OnOutputPathTextChanged);
        // httpsCheckBox
        this.httpsCheckBox.AutoSize = true;
        this.httpsCheckBox.Location = new Point(73, 98);
        this.httpsCheckBox.Name = StringTable.GetString(-1719600940);
        this.httpsCheckBox.Size = new Size(126, 17);
        this.httpsCheckBox.TabIndex = 12;
        this.httpsCheckBox.Text = StringTable.GetString(-1719600840);
        this.httpsCheckBox.UseVisualStyleBackColor = true;
        this.httpsCheckBox.CheckedChanged += new EventHandler(this.OnHttpsCheckedChanged);
        // authenticationCheckBox
        this.authenticationCheckBox.AutoSize = true;
        this.authenticationCheckBox.Location = new Point(13, 296);
        this.authenticationCheckBox.Name = StringTable.GetString(-1719600890);
        this.authenticationCheckBox.Size = new Size(156, 17);
        this.authenticationCheckBox.TabIndex = 13;
        this.authenticationCheckBox.Text = StringTable.GetString(-1719600787);
        this.authenticationCheckBox.UseVisualStyleBackColor = true;
        this.authenticationCheckBox.CheckedChanged += new EventHandler(this.OnAuthenticationCheckedChanged);
        // credentialsGroupBox
        this.credentialsGroupBox.Controls.Add(this.secretTextBox);
        this.credentialsGroupBox.Controls.Add(this.userNameTextBox);
        this.credentialsGroupBox.Controls.Add(this.secretLabel);
        this.credentialsGroupBox.Controls.Add(this.userNameLabel);
        this.credentialsGroupBox.Enabled = false;
        this.credentialsGroupBox.Location = new Point(3, 298);
        this.credentialsGroupBox.Name = StringTable.GetString(-1719600829);
        this.credentialsGroupBox.Size = new Size(290, 86);
        this.credentialsGroupBox.TabIndex = 14;
        this.credentialsGroupBox.TabStop = false;
        // secretTextBox
        this.secretTextBox.Location = new Point(88, 53);
        this.secretTextBox.Name = StringTable.GetString(-1719600816);
        this.secretTextBox.Size = new Size(100, 20);
        this.secretTextBox.TabIndex = 18;
        this.secretTextBox.UseSystemPasswordChar = true;
        this.secretTextBox.TextChanged += new EventHandler(this.OnSecretTextChanged);
        // userNameTextBox
        this.userNameTextBox.Location = new Point(88, 20);
        this.userNameTextBox.Name = StringTable.GetString(-1719600705);
        this.userNameTextBox.Size = new Size(100, 20);
        this.userNameTextBox.TabIndex = 16;
        this.userNameTextBox.TextChanged += new EventHandler(this.OnUserNameTextChanged);
        // secretLabel
        this.secretLabel.AutoSize = true;
        this.secretLabel.Location = new Point(29, 56);
        this.secretLabel.Name = StringTable.GetString(-1719602679);
        this.secretLabel.Size = new Size(53, 13);
        this.secretLabel.TabIndex = 17;
        this.secretLabel.Text = StringTable.GetString(-1719600762);
        // userNameLabel
        this.userNameLabel.AutoSize = true;
        this.userNameLabel.Location = new Point(6, 20);
        this.userNameLabel.Name = StringTable.GetString(-1719602858);
        this.userNameLabel.Size = new Size(78, 13);
        this.userNameLabel.TabIndex = 15;
        this.userNameLabel.Text = StringTable.GetString(-1719600746);
        // outputPathLabel
        this.outputPathLabel.AutoSize = true;
        this.outputPathLabel.Location = new Point(8, 68);
        this.outputPathLabel.Name = StringTable.GetString(-1719600646);
        this.outputPathLabel.Size = new Size(63, 13);
        this.outputPathLabel.TabIndex = 10;
        this.outputPathLabel.Text = StringTable.GetString(-1719600651);
        // portTextBox
        this.portTextBox.Location = new Point(235, 12);
        this.portTextBox.Name = StringTable.GetString(-1719600700);
        this.portTextBox.Size = new Size(50, 20);
        this.portTextBox.TabIndex = 9;
        this.portTextBox.TextChanged += new EventHandler(this.OnPortTextChanged);
        // hostTextBox
        this.hostTextBox.Location = new Point(73, 12);
        this.hostTextBox.Name = StringTable.GetString(-1719600593);
        this.hostTextBox.Size = new Size(126, 20);
        this.hostTextBox.TabIndex = 7;
        this.hostTextBox.TextChanged += new EventHandler(this.OnHostTextChanged);
        // portLabel
        this.portLabel.AutoSize = true;
        this.portLabel.Location = new Point(205, 15);
        this.portLabel.Name = StringTable.GetString(-1719602588);
        this.portLabel.Size = new Size(29, 13);
        this.portLabel.TabIndex = 8;
        this.portLabel.Text = StringTable.GetString(-1719600592);
        // hostLabel
        this.hostLabel.AutoSize = true;
        this.hostLabel.Location = new Point(28, 15);
        this.hostLabel.Name = StringTable.GetString(-1719602624);
        this.hostLabel.Size = new Size(41, 13);
        this.hostLabel.TabIndex = 6;
        this.hostLabel.Text = StringTable.GetString(-1719600628);
        // cancelButton
        this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Location = new Point(239, 468);
        this.cancelButton.Name = StringTable.GetString(-1719600610);
        this.cancelButton.Size = new Size(75, 23);
        this.cancelButton.TabIndex = 23;
        this.cancelButton.Text = StringTable.GetString(-1719600530);
        this.cancelButton.UseVisualStyleBackColor = true;
        this.cancelButton.Click += new EventHandler(this.OnCancelClick);
        // okButton
        this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.okButton.Location = new Point(160, 468);
        this.okButton.Name = StringTable.GetString(-1719600514);
        this.okButton.Size = new Size(75, 23);
        this.okButton.TabIndex = 22;
        this.okButton.Text = StringTable.GetString(-1719600566);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new EventHandler(this.OnOkClick);
        // LoadSettingsDialog
        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new Size(315, 494);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.nameTextBox);
        this.Controls.Add(this.nameLabel);
        this.Controls.Add(this.enabledCheckBox);
        this.Controls.Add(this.settingsGroupBox);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.GetString(-1719600575);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = StringTable.GetString(-1719600468);
        this.Load += new EventHandler(this.LoadSettingsDialog_Load);
        this.settingsGroupBox.ResumeLayout(false);
        this.settingsPanel.ResumeLayout(false);
        this.settingsPanel.PerformLayout();
        this.rangeAlarmGroupBox.ResumeLayout(false);
        this.rangeAlarmGroupBox.PerformLayout();
        this.loadGroupBox.ResumeLayout(false);
        this.loadGroupBox.PerformLayout();
        this.credentialsGroupBox.ResumeLayout(false);
        this.credentialsGroupBox.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
