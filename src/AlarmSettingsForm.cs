/*
 * Edits one RangeAlarmPrefs object in a modal WinForms dialog. Load copies the prefs into the
 * controls and then clears the change flag. Every later edit sets that flag again. OK runs the
 * validators in order. If anything changed, it builds a new prefs object from the controls and the
 * working range-alarm configuration and returns DialogResult.OK; otherwise it returns Ignore and
 * keeps the original. The caller reads the outcome through GetCurrentSettings. Range-alarm details
 * are edited in RangeAlarmDlg against a clone held by the form.
 */
using BosMon;
using BosMon.Gui;
using DemodWaveBML.Gui;
using DemodWaveBML.RangeAlarm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

sealed partial class AlarmSettingsForm : Form
{

    #region Fields

    /// <summary>
    /// The prefs being edited. It starts as the object passed to the constructor, which may be
    /// null. GetDialogValues replaces it with a new object only when OK is pressed after a change.
    /// </summary>
    private RangeAlarmPrefs mFilter;

    /// <summary>
    /// The Enabled value of the working range-alarm configuration as Load found it. Cancel writes
    /// it back. It stays false when the form was opened without prefs.
    /// </summary>
    private bool mInitialRangeAlarmEnabled;

    /// <summary>
    /// The working range-alarm configuration that RangeAlarmDlg edits. GetDialogValues imports it
    /// into the new prefs.
    /// </summary>
    private RangeAlarmConfiguration mAlarmConfig;

    /// <summary>
    /// True once any control was edited after Load. mButtonOK_Click uses it to choose between
    /// DialogResult.OK and Ignore.
    /// </summary>
    private bool mCheckForChanged;

    /// <summary>
    /// The last hour count accepted by mHoursText_Leave. GetDialogValues reads this field, not the
    /// text box.
    /// </summary>
    private int mLoadHours;

    /// <summary>
    /// The last line count accepted by mLinesText_Leave. It plays the same role for mLinesText.
    /// </summary>
    private int mLoadLines;

    /// <summary>
    /// Designer component container, released in Dispose.
    /// </summary>
    private IContainer components;

    private TextBox mCfgNameText;

    private Label mNameLabel;

    private CheckBox mOnlyRangeCheck;

    private GroupBox mTelegrammRangeBox;

    private Panel pnl_settings;

    private CheckBox mUseHttpsCheck;

    private CheckBox mReceiveDeviceInfoCheck;

    private GroupBox mLoadModeBox;

    private TextBox mHoursText;

    private RadioButton mLinesRadio;

    private RadioButton mHoursRadio;

    private Label label4;

    private Label label5;

    private TextBox mLinesText;

    private RadioButton mLoadAllRadio;

    private ComboBox mLabelText;

    private CheckBox mACKrequiredCheck;

    private CheckBox mOnlyTimeSlotCheck;

    private GroupBox mLoginGroup;

    private TextBox mPasswordText;

    private TextBox mLoginText;

    private Label label3;

    private Label label2;

    private Label label1;

    private TextBox mPortText;

    private TextBox mHostText;

    private Label label7;

    private Label label6;

    private Button mCancelButton;

    private Button mOKButton;

    private Label lb_choose_label;

    private ComboBox cb_choose_label;

    private GroupBox grb_range_alarm;

    private Button btn_range_alarm;

    private CheckBox cb_range_alarm;

    private CheckBox chkb_answer_only_pei;

    #endregion

    /// <summary>
    /// A null filter is allowed: the form then works on a fresh configuration, and Load leaves the
    /// controls at their designer defaults.
    /// </summary>
    public AlarmSettingsForm(RangeAlarmPrefs filter)
    {

        // Required for Windows Forms Designer support
        this.InitializeComponent();

        this.mFilter = filter;

        // Work on a clone so the range-alarm dialog can change settings without touching the prefs
        // object that was passed in (a fresh configuration without one). Edits reach a saved result
        // only through GetDialogValues.
        this.mAlarmConfig = this.mFilter == null ? new RangeAlarmConfiguration() :
            (RangeAlarmConfiguration)this.mFilter.GetRangeAlarmConfiguration().Clone();

        // Each handler wired here only sets mCheckForChanged. Most of these controls also have a
        // designer-wired handler that sets the same flag. mPasswordText is covered only by the
        // designer's OnPasswordChanged.
        this.mCfgNameText.TextChanged +=
            new EventHandler(OnTextChanged);

        this.mOnlyRangeCheck.CheckedChanged +=
            new EventHandler(OnTextChanged);

        this.mHostText.TextChanged +=
            new EventHandler(OnTextChanged);

        this.mPortText.TextChanged +=
            new EventHandler(OnTextChanged);

        this.mLabelText.TextChanged +=
            new EventHandler(OnTextChanged);

        this.mUseHttpsCheck.CheckedChanged +=
            new EventHandler(OnTextChanged);

        this.chkb_answer_only_pei.CheckedChanged +=
            new EventHandler(OnTextChanged);

        this.mOnlyTimeSlotCheck.CheckedChanged +=
            new EventHandler(OnTextChanged);

        this.mLoadAllRadio.CheckedChanged +=
            new EventHandler(OnTextChanged);

        this.mLinesRadio.CheckedChanged +=
            new EventHandler(OnTextChanged);

        this.mHoursRadio.CheckedChanged +=
            new EventHandler(OnTextChanged);

        this.mHoursText.TextChanged +=
            new EventHandler(OnTextChanged);

        this.mLinesText.TextChanged +=
            new EventHandler(OnTextChanged);

        this.mReceiveDeviceInfoCheck.CheckedChanged +=
            new EventHandler(OnTextChanged);

        this.mLoginText.TextChanged +=
            new EventHandler(OnTextChanged);

        this.mPortText.TextChanged +=
            new EventHandler(OnTextChanged);

        this.cb_choose_label.TextChanged +=
            new EventHandler(OnTextChanged);

        this.mACKrequiredCheck.CheckedChanged +=
            new EventHandler(OnTextChanged);

    }

    /// <summary>
    /// Until OK is pressed with changes, this returns the same object the constructor received, or
    /// null.
    /// </summary>
    public RangeAlarmPrefs GetCurrentSettings()
    {
        return this.mFilter;
    }

    private void InitChooseLabel()
    {
        // Requires a non-null mFilter. InitDialogValues is the only caller, and Load calls it only
        // when mFilter is set. The indices follow the designer's item order, so reordering those
        // items breaks the mapping.
        switch (this.mFilter.GetMode())
        {
            case ChannelBase.AlarmState.Messages:
                this.cb_choose_label.SelectedIndex = 0;
                break;

            case ChannelBase.AlarmState.Telegrams:
                this.cb_choose_label.SelectedIndex = 1;
                break;

            default:
                this.cb_choose_label.SelectedIndex = 0;
                break;
        }
    }

    private void GetChooseLabel(RangeAlarmPrefs filter)
    {
        // Any index other than 1, including -1 when nothing is selected, maps to Messages.
        if (this.cb_choose_label.SelectedIndex == 1)
        {
            filter.SetMode(ChannelBase.AlarmState.Telegrams);
        }
        else
        {
            filter.SetMode(ChannelBase.AlarmState.Messages);
        }
    }

    private void InitLoadModeRadioButtons()
    {

        // A mode not listed here leaves all three radios unchecked.
        switch (this.mFilter.GetLoadMode())
        {
            case RangeAlarmPrefs.LOAD_MODES.ALL:
                this.mLoadAllRadio.Checked = true;
                break;

            case RangeAlarmPrefs.LOAD_MODES.HOURS:
                this.mHoursRadio.Checked = true;
                break;

            case RangeAlarmPrefs.LOAD_MODES.LINES:
                this.mLinesRadio.Checked = true;
                break;
        }
    }

    private void GetLoadModeRadioButtons(RangeAlarmPrefs filter)
    {

        // The filter is a newly built object, so each comparison is against its default load mode.
        // If no radio is checked, that default is kept.
        if ((this.mLoadAllRadio.Checked) && (filter.GetLoadMode() != RangeAlarmPrefs.LOAD_MODES.ALL))
        {
            filter.SetLoadMode(RangeAlarmPrefs.LOAD_MODES.ALL);
        }
        else if ((this.mHoursRadio.Checked) && (filter.GetLoadMode() != RangeAlarmPrefs.LOAD_MODES.HOURS))
        {
            filter.SetLoadMode(RangeAlarmPrefs.LOAD_MODES.HOURS);
        }
        else if ((this.mLinesRadio.Checked) && (filter.GetLoadMode() != RangeAlarmPrefs.LOAD_MODES.LINES))
        {
            filter.SetLoadMode(RangeAlarmPrefs.LOAD_MODES.LINES);
        }
    }

    private void InitDialogValues()
    {

        RangeAlarmPrefs c = this.mFilter;

        //	Override default values for this dialog
        this.mCfgNameText.Text = c.GetLabel();
        // Setting Checked raises CheckedChanged only when the value differs from the designer
        // default of false. OnOnlyRangeCheckedChanged then enables mTelegrammRangeBox; otherwise
        // the box stays disabled as designed.
        this.mOnlyRangeCheck.Checked = c.IsEnabled();
        this.mHostText.Text = c.GetHost();
        this.mPortText.Text = c.GetPort().ToString();
        this.mUseHttpsCheck.Checked = c.IsSecure();
        this.mLabelText.Text = c.GetPath();
        this.mReceiveDeviceInfoCheck.Checked = c.IsAuthenticationEnabled();
        this.chkb_answer_only_pei.Checked = c.IsProxyEnabled();
        this.mLoginText.Text = c.GetUserName();
        this.mPasswordText.Text = c.GetPassword();
        this.mACKrequiredCheck.Checked = c.IsFlagged();

        // The three radios share mLoadModeBox, so checking one unchecks the others.
        InitLoadModeRadioButtons();
        this.InitChooseLabel();

        // Like mOnlyRangeCheck above, a true value enables mLoadModeBox through
        // OnOnlyTimeSlotCheckedChanged.
        this.mOnlyTimeSlotCheck.Checked = c.IsReloadOnChange();

        // The fields are seeded here so the Leave handlers have a value to fall back to when the
        // user enters text that cannot be parsed.
        this.mLoadHours = c.GetHourCount();
        this.mHoursText.Text = this.mLoadHours.ToString();

        this.mLoadLines = c.GetLineCount();
        this.mLinesText.Text = this.mLoadLines.ToString();

        // Assigning cb_range_alarm raises OnRangeAlarmEnabledChanged when the value changes, which
        // enables btn_range_alarm. The same value is kept for Cancel to restore.
        this.mInitialRangeAlarmEnabled = this.cb_range_alarm.Checked = this.mAlarmConfig.Enabled;
    }

    private void InitLabelComboBox(IEnumerable<string> data)
    {

        // BeginUpdate suspends redrawing while items are replaced. EndUpdate sits in finally so
        // redrawing resumes even if enumerating data throws.
        this.mLabelText.BeginUpdate();
        try
        {
            // Clearing first makes each call replace the list rather than append to it.
            this.mLabelText.Items.Clear();

            foreach (var label in data)
            {
                this.mLabelText.Items.Add(label);
            }
        }
        finally
        {
            this.mLabelText.EndUpdate();
        }
    }

    /// <summary>
    /// Builds a fresh prefs object instead of editing mFilter in place. LastSeen and UniqueId are
    /// carried over so the result still identifies the same entry, and the values the dialog does
    /// not show (enabled-by-default and the timeouts) so they stay as they are.
    /// </summary>
    private bool GetDialogValues()
    {
        RangeAlarmPrefs filter = new RangeAlarmPrefs();

        if (this.mFilter != null)
        {
            filter.SetLastSeen(this.mFilter.GetLastSeen());
            filter.SetUniqueId(this.mFilter.GetUniqueId());
            filter.SetEnabledByDefault(this.mFilter.IsEnabledByDefault());
            filter.SetTimeoutMs(this.mFilter.GetTimeoutMs());
            filter.SetRetryIntervalMs(this.mFilter.GetRetryIntervalMs());
        }

        // copy alarm settings from rangeAlarmConfiguration dailog
        if (this.mAlarmConfig != null)
        {
            // Brings the values edited through RangeAlarmDlg into the new prefs' own
            // configuration.
            filter.GetRangeAlarmConfiguration().Import(this.mAlarmConfig);
        }

        filter.SetEnabled(this.mOnlyRangeCheck.Checked);
        filter.SetLabel(this.mCfgNameText.Text);
        filter.SetSecure(this.mUseHttpsCheck.Checked);
        filter.SetHost(this.mHostText.Text);
        // CheckAddressTexts has already ensured this parses as a positive integer, so the
        // conversion does not throw here.
        filter.SetPort(Convert.ToInt32(this.mPortText.Text));
        filter.SetAuthenticationEnabled(this.mReceiveDeviceInfoCheck.Checked);
        filter.SetUserName(this.mLoginText.Text);
        filter.SetPassword(this.mPasswordText.Text);
        filter.SetPath(this.mLabelText.Text);
        filter.SetProxyEnabled(this.chkb_answer_only_pei.Checked);
        filter.SetFlagged(this.mACKrequiredCheck.Checked);
        filter.SetReloadOnChange(this.mOnlyTimeSlotCheck.Checked);
        // These come from the fields, that is, the values last accepted by the Leave handlers, not
        // from the text currently in the boxes.
        filter.SetHourCount(this.mLoadHours);
        filter.SetLineCount(this.mLoadLines);

        GetLoadModeRadioButtons(filter);
        GetChooseLabel(filter);

        // The object passed to the constructor is not modified. The caller must fetch this new one
        // through GetCurrentSettings.
        this.mFilter = filter;

        // The method returns true on every path. mButtonOK_Click still checks the result before
        // setting OK.
        return true;
    }

    private bool Validate()
    {
        //	Validity checks
        if (String.IsNullOrEmpty(this.mCfgNameText.Text))
        {
            // Only the configuration name is checked here. This runs first in the OK validation
            // chain.
            BosMonMessageBox.Show("Bitte geben Sie der Konfiguration ", "Fehlende Angaben");
            this.mCfgNameText.Focus();
            return false;
        }

        return true;
    }

    /// <summary>
    /// The host is only checked for being non-empty. The port must parse as an integer greater
    /// than 0. For example, "0", "-3", "abc" and values beyond Int32 range are all rejected, and
    /// focus moves to the port box.
    /// </summary>
    private bool CheckAddressTexts(TextBox hostText, TextBox portText)
    {
        if (String.IsNullOrEmpty(hostText.Text))
        {
            BosMonMessageBox.Show("Bitte geben Sie der Startzeit bitte in richtigen Format ein.", "Fehlende Angaben");
            hostText.Focus();
            return false;
        }

        if (String.IsNullOrEmpty(portText.Text))
        {
            BosMonMessageBox.Show("Bitte geben Sie der Endezeit bitte in richtigen Format ein.", "Fehlende Angaben");
            portText.Focus();
            return false;
        }

        // One flag covers both a parse failure and a value of zero or less, so both cases show the
        // same message.
        bool bResult = true;

        try
        {
            if (Convert.ToInt32(portText.Text) <= 0)
            {
                bResult = false;
            }
        }
        catch (Exception)
        {
            bResult = false;
        }

        if (!bResult)
        {
            BosMonMessageBox.Show("Bitte geben Sie die Zeit bitte in richtigen Format ein.", "Fehlende Angaben");
            portText.Focus();
            return false;
        }

        return true;
    }

    private bool CheckAddressSettingsValues()
    {
        return CheckAddressTexts(mHostText, mPortText);
    }

    private bool CheckLabelSettingsValues()
    {

        // mLabelText is an editable combo box, so typed text that is not in its item list is
        // accepted as long as it is not empty.
        if (String.IsNullOrEmpty(this.mLabelText.Text))
        {

            BosMonMessageBox.Show("Bitte geben Sie der Label an.", "Fehlende Angaben");
            mLabelText.Focus();
            return false;
        }

        return true;
    }

    /// <summary>
    /// A user name is required only while the device-info box is checked. The password box is not
    /// checked.
    /// </summary>
    private bool CheckLoginSettingsValues()
    {
        if (mReceiveDeviceInfoCheck.Checked)
        {
            if (String.IsNullOrEmpty(mLoginText.Text))
            {
                BosMonMessageBox.Show("Fr zustzlichen Informationen ber das Sender-Gert ist ein Login und Passwort erforderlich.", "Fehlende Angaben");
                mLoginText.Focus();
                return false;
            }
        }
        return true;
    }

    private delegate void ListItemsHandler(string[] filterNames);

    private void AlarmSettingsForm_Load(object sender, EventArgs e)
    {

        try
        {
            // With no prefs, the controls keep their designer defaults and the change flag stays
            // false until the user edits something.
            if (this.mFilter != null)
            {
                this.InitDialogValues();
                this.mCfgNameText.SelectAll();

                // InitDialogValues sets control values, which raises the change handlers and sets
                // the flag. Resetting it here means only user edits count as changes.
                this.mCheckForChanged = false;
            }
        }
        catch (Exception exc)
        {
            // The error is shown and the dialog stays open.
            BosMonErrorBox.Show(exc);
        }
    }

    private void mHoursText_Leave(object sender, EventArgs e)
    {
        int zeile = 0;
        try
        {
            // Convert.ToInt32 throws on non-numeric or out-of-range text. A negative value is
            // turned into a FormatException so that every bad input takes the same catch path. For
            // example, "-2" shows the message, restores the last accepted count such as "24", and
            // returns focus to the box. "0" is accepted.
            zeile = Convert.ToInt32(this.mHoursText.Text);

            if (zeile >= 0)
            {
                this.mLoadHours = zeile;
            }
            else
            {
                throw new FormatException();
            }
        }
        catch (Exception)
        {
            BosMonMessageBox.Show("Bitte geben Sie die Zeit bitte in richtigen Format ein.", "Fehlende Angaben");

            this.mHoursText.Text = this.mLoadHours.ToString();
            this.mHoursText.Focus();
            this.mHoursText.SelectAll();
        }

    }

    private void mLinesText_Leave(object sender, EventArgs e)
    {
        int zeile = 0;

        try
        {
            zeile = Convert.ToInt32(this.mLinesText.Text);

            if (zeile >= 0)
            {
                this.mLoadLines = zeile;
            }
            else
            {
                throw new FormatException();
            }
        }
        catch (Exception exc)
        {
            // Only input errors restore the last accepted value. Any other exception goes to the
            // error box and leaves the text as typed.
            if (exc is FormatException || exc is OverflowException || exc is ArgumentException)
            {
                BosMonMessageBox.Show("Bitte geben Sie die Zeit bitte in richtigen Format ein.", "Fehlende Angaben");

                this.mLinesText.Text = this.mLoadLines.ToString();
                this.mLinesText.Focus();
                this.mLinesText.SelectAll();
            }
            else
            {
                BosMonErrorBox.Show(exc);
            }
        }
    }

    /// <summary>
    /// Shared handler attached in the constructor. It sets the same flag as the designer-wired
    /// handlers.
    /// </summary>
    private void OnTextChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void mButtonOK_Click(object sender, EventArgs e)
    {
        try
        {
            //	Validity checks
            if (!(this.Validate() && this.CheckAddressSettingsValues() && this.CheckLabelSettingsValues() && CheckLoginSettingsValues()))
            {
                // The && chain stops at the first failing check, so only that check's message
                // appears and gets focus. The order is name, host and port, label, then login.
                return;
            }

            // only if changes does something was done
            if (this.mCheckForChanged)
            {
                // On success, mFilter now refers to the newly built prefs.
                if (!this.GetDialogValues())
                {
                    return;
                }

                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // Ignore tells the caller that nothing was edited. mFilter still refers to the
                // original object.
                this.DialogResult = DialogResult.Ignore;
            }

            this.Close();
        }
        catch (Exception exc)
        {
            BosMonErrorBox.Show(exc);
        }
    }

    private void mButtonCancel_Click(object sender, EventArgs e)
    {
        try
        {
            // Undoes any checkbox-driven change to the working configuration's Enabled flag before
            // closing.
            this.mAlarmConfig.Enabled = this.mInitialRangeAlarmEnabled;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        catch (Exception exc)
        {
            BosMonErrorBox.Show(exc);
        }
    }

    private void OnLabelComboDropDown(object sender, EventArgs e)
    {
        try
        {
            // Any exception from this request is shown in an error box, so opening the list does
            // not abort the dialog.
            this.OnFilterNamesRequest();
        }
        catch (Exception exc)
        {
            BosMonErrorBox.Show(exc);
        }
    }

    private void mCfgNameText_TextChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void mHoursText_TextChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void mLinesText_TextChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void mHostText_TextChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void mPortText_TextChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void cb_receiver_label_TextChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void OnRangeAlarmEnabledChanged(object sender, EventArgs e)
    {
        try
        {
            // The configure button is usable only while the checkbox is checked. The designer
            // starts it disabled.
            this.btn_range_alarm.Enabled = this.cb_range_alarm.Checked;

            // set dialog values only if there is a difference
            if ((this.mAlarmConfig.Enabled != this.cb_range_alarm.Checked))
            {
                // This keeps the working configuration's Enabled flag in step with the checkbox.
                // RangeAlarmDlg and Cancel read or restore that flag.
                this.mAlarmConfig.Enabled = this.cb_range_alarm.Checked;
            }

            this.mCheckForChanged = true;
        }
        catch (Exception exc)
        {
            BosMonErrorBox.Show(exc);
        }
    }

    private void OnClickRangeAlarmButton(object sender, EventArgs e)
    {
        try
        {
            using RangeAlarmDlg dlg = new RangeAlarmDlg(this.mAlarmConfig);
            // RangeAlarmDlg receives the form's working configuration, and the using declaration
            // disposes the dialog when the block ends.
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // The sub-dialog may have changed Enabled, so the checkbox is synced to it. If
                // that changes the checkbox, OnRangeAlarmEnabledChanged fires and writes back the
                // same value.
                this.cb_range_alarm.Checked = this.mAlarmConfig.Enabled;
                this.mCheckForChanged = true;
            }
        }
        catch (Exception exc)
        {
            BosMonErrorBox.Show(exc);
        }
    }

    private void OnLoginChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void OnPasswordChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void OnLinesRadioChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void OnHoursRadioChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void OnLoadAllRadioChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    private void OnOnlyRangeCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // The whole settings panel is editable only while this box is checked. It starts
            // disabled in the designer.
            this.mTelegrammRangeBox.Enabled = this.mOnlyRangeCheck.Checked;
            this.mCheckForChanged = true;
        }
        catch (Exception exc)
        {
            BosMonErrorBox.Show(exc);
        }
    }

    private void OnOnlyTimeSlotCheckedChanged(object sender, EventArgs e)
    {
        // The load-mode radios and counts are editable only while this box is checked.
        this.mLoadModeBox.Enabled = this.mOnlyTimeSlotCheck.Checked;
        this.mCheckForChanged = true;
    }

    private void OnReceiveDeviceInfoCheckChanged(object sender, EventArgs e)
    {
        try
        {
            // The user name and password fields are editable only while device info is requested.
            // This matches the check in CheckLoginSettingsValues.
            this.mLoginGroup.Enabled = this.mReceiveDeviceInfoCheck.Checked;
            this.mCheckForChanged = true;
        }
        catch (Exception exc)
        {
            BosMonErrorBox.Show(exc);
        }
    }

    private void OnShowReceivedCheckChanged(object sender, EventArgs e)
    {
        this.mCheckForChanged = true;
    }

    #region Component Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        // The components container exists only when the designer added components to it, hence the
        // null check.
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.mCfgNameText = new System.Windows.Forms.TextBox();
        this.mNameLabel = new System.Windows.Forms.Label();
        this.mOnlyRangeCheck = new System.Windows.Forms.CheckBox();
        this.mTelegrammRangeBox = new System.Windows.Forms.GroupBox();
        this.pnl_settings = new System.Windows.Forms.Panel();
        this.grb_range_alarm = new System.Windows.Forms.GroupBox();
        this.btn_range_alarm = new System.Windows.Forms.Button();
        this.cb_range_alarm = new System.Windows.Forms.CheckBox();
        this.lb_choose_label = new System.Windows.Forms.Label();
        this.cb_choose_label = new System.Windows.Forms.ComboBox();
        this.chkb_answer_only_pei = new System.Windows.Forms.CheckBox();
        this.mOnlyTimeSlotCheck = new System.Windows.Forms.CheckBox();
        this.mLoadModeBox = new System.Windows.Forms.GroupBox();
        this.mHoursText = new System.Windows.Forms.TextBox();
        this.mLoadAllRadio = new System.Windows.Forms.RadioButton();
        this.mHoursRadio = new System.Windows.Forms.RadioButton();
        this.label4 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.mLinesText = new System.Windows.Forms.TextBox();
        this.mLinesRadio = new System.Windows.Forms.RadioButton();
        this.mLabelText = new System.Windows.Forms.ComboBox();
        this.mUseHttpsCheck = new System.Windows.Forms.CheckBox();
        this.mReceiveDeviceInfoCheck = new System.Windows.Forms.CheckBox();
        this.mLoginGroup = new System.Windows.Forms.GroupBox();
        this.mPasswordText = new System.Windows.Forms.TextBox();
        this.mLoginText = new System.Windows.Forms.TextBox();
        this.label3 = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.label1 = new System.Windows.Forms.Label();
        this.mPortText = new System.Windows.Forms.TextBox();
        this.mHostText = new System.Windows.Forms.TextBox();
        this.label7 = new System.Windows.Forms.Label();
        this.label6 = new System.Windows.Forms.Label();
        this.mCancelButton = new System.Windows.Forms.Button();
        this.mOKButton = new System.Windows.Forms.Button();
        this.mACKrequiredCheck = new System.Windows.Forms.CheckBox();
        this.mTelegrammRangeBox.SuspendLayout();
        this.pnl_settings.SuspendLayout();
        this.grb_range_alarm.SuspendLayout();
        this.mLoadModeBox.SuspendLayout();
        this.mLoginGroup.SuspendLayout();
        this.SuspendLayout();
        // 
        // mCfgNameText
        // 
        this.mCfgNameText.Location = new System.Drawing.Point(50, 3);
        this.mCfgNameText.Name = "mCfgNameText";
        this.mCfgNameText.Size = new System.Drawing.Size(195, 20);
        this.mCfgNameText.TabIndex = 5;
        this.mCfgNameText.TextChanged += new System.EventHandler(this.mCfgNameText_TextChanged);
        // 
        // mNameLabel
        // 
        this.mNameLabel.AutoSize = true;
        this.mNameLabel.Location = new System.Drawing.Point(3, 6);
        this.mNameLabel.Name = "mNameLabel";
        this.mNameLabel.Size = new System.Drawing.Size(38, 13);
        this.mNameLabel.TabIndex = 4;
        this.mNameLabel.Text = "Name";
        // 
        // mOnlyRangeCheck
        // 
        this.mOnlyRangeCheck.AutoSize = true;
        this.mOnlyRangeCheck.Location = new System.Drawing.Point(15, 26);
        this.mOnlyRangeCheck.Name = "mOnlyRangeCheck";
        this.mOnlyRangeCheck.Size = new System.Drawing.Size(79, 17);
        this.mOnlyRangeCheck.TabIndex = 6;
        this.mOnlyRangeCheck.Text = "Überlappend filtern";
        this.mOnlyRangeCheck.UseVisualStyleBackColor = true;
        this.mOnlyRangeCheck.CheckedChanged += new System.EventHandler(this.OnOnlyRangeCheckedChanged);
        // 
        // mTelegrammRangeBox
        // 
        this.mTelegrammRangeBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
        this.mTelegrammRangeBox.Controls.Add(this.pnl_settings);
        this.mTelegrammRangeBox.Enabled = false;
        this.mTelegrammRangeBox.Location = new System.Drawing.Point(6, 29);
        this.mTelegrammRangeBox.Name = "mTelegrammRangeBox";
        this.mTelegrammRangeBox.Size = new System.Drawing.Size(308, 433);
        this.mTelegrammRangeBox.TabIndex = 7;
        this.mTelegrammRangeBox.TabStop = false;
        // 
        // pnl_settings
        // 
        this.pnl_settings.Controls.Add(this.grb_range_alarm);
        this.pnl_settings.Controls.Add(this.lb_choose_label);
        this.pnl_settings.Controls.Add(this.cb_choose_label);
        this.pnl_settings.Controls.Add(this.chkb_answer_only_pei);
        this.pnl_settings.Controls.Add(this.mOnlyTimeSlotCheck);
        this.pnl_settings.Controls.Add(this.mLoadModeBox);
        this.pnl_settings.Controls.Add(this.mLabelText);
        this.pnl_settings.Controls.Add(this.mUseHttpsCheck);
        this.pnl_settings.Controls.Add(this.mReceiveDeviceInfoCheck);
        this.pnl_settings.Controls.Add(this.mLoginGroup);
        this.pnl_settings.Controls.Add(this.label1);
        this.pnl_settings.Controls.Add(this.mPortText);
        this.pnl_settings.Controls.Add(this.mHostText);
        this.pnl_settings.Controls.Add(this.label7);
        this.pnl_settings.Controls.Add(this.label6);
        this.pnl_settings.Location = new System.Drawing.Point(6, 19);
        this.pnl_settings.Name = "pnl_settings";
        this.pnl_settings.Size = new System.Drawing.Size(296, 408);
        this.pnl_settings.TabIndex = 6;
        // 
        // grb_range_alarm
        // 
        this.grb_range_alarm.Controls.Add(this.mACKrequiredCheck);
        this.grb_range_alarm.Controls.Add(this.btn_range_alarm);
        this.grb_range_alarm.Controls.Add(this.cb_range_alarm);
        this.grb_range_alarm.Location = new System.Drawing.Point(3, 144);
        this.grb_range_alarm.Name = "grb_range_alarm";
        this.grb_range_alarm.Size = new System.Drawing.Size(290, 80);
        this.grb_range_alarm.TabIndex = 28;
        this.grb_range_alarm.TabStop = false;
        this.grb_range_alarm.Text = "Ereignisüberwachung";
        // 
        // btn_range_alarm
        // 
        this.btn_range_alarm.Enabled = false;
        this.btn_range_alarm.Location = new System.Drawing.Point(204, 15);
        this.btn_range_alarm.Name = "btn_range_alarm";
        this.btn_range_alarm.Size = new System.Drawing.Size(78, 23);
        this.btn_range_alarm.TabIndex = 25;
        this.btn_range_alarm.Text = "Konfigurieren";
        this.btn_range_alarm.UseVisualStyleBackColor = true;
        this.btn_range_alarm.Click += new System.EventHandler(this.OnClickRangeAlarmButton);
        // 
        // cb_range_alarm
        // 
        this.cb_range_alarm.AutoSize = true;
        this.cb_range_alarm.Location = new System.Drawing.Point(10, 19);
        this.cb_range_alarm.Name = "cb_range_alarm";
        this.cb_range_alarm.Size = new System.Drawing.Size(149, 17);
        this.cb_range_alarm.TabIndex = 23;
        this.cb_range_alarm.Text = "Ereignisüberwachung aktivieren";
        this.cb_range_alarm.UseVisualStyleBackColor = true;
        this.cb_range_alarm.CheckedChanged += new System.EventHandler(this.OnRangeAlarmEnabledChanged);
        // 
        // lb_choose_label
        // 
        this.lb_choose_label.AutoSize = true;
        this.lb_choose_label.Location = new System.Drawing.Point(18, 41);
        this.lb_choose_label.Name = "lb_choose_label";
        this.lb_choose_label.Size = new System.Drawing.Size(51, 13);
        this.lb_choose_label.TabIndex = 18;
        this.lb_choose_label.Text = "Anzeigen";
        // 
        // cb_choose_label
        // 
        this.cb_choose_label.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cb_choose_label.FormattingEnabled = true;
        this.cb_choose_label.Items.AddRange(new object[] {
            "Nachrichten",
            "Telegramme"});
        this.cb_choose_label.Location = new System.Drawing.Point(73, 38);
        this.cb_choose_label.Name = "cb_choose_label";
        this.cb_choose_label.Size = new System.Drawing.Size(126, 21);
        this.cb_choose_label.TabIndex = 17;
        // 
        // chkb_answer_only_pei
        // 
        this.chkb_answer_only_pei.AutoSize = true;
        this.chkb_answer_only_pei.Location = new System.Drawing.Point(73, 121);
        this.chkb_answer_only_pei.Name = "chkb_answer_only_pei";
        this.chkb_answer_only_pei.Size = new System.Drawing.Size(208, 17);
        this.chkb_answer_only_pei.TabIndex = 16;
        this.chkb_answer_only_pei.Text = "Meldungen ausschließlich im BOS-Modus";
        this.chkb_answer_only_pei.UseVisualStyleBackColor = true;
        this.chkb_answer_only_pei.CheckedChanged += new System.EventHandler(this.OnShowReceivedCheckChanged);
        // 
        // mOnlyTimeSlotCheck
        // 
        this.mOnlyTimeSlotCheck.AutoSize = true;
        this.mOnlyTimeSlotCheck.Location = new System.Drawing.Point(13, 230);
        this.mOnlyTimeSlotCheck.Name = "mOnlyTimeSlotCheck";
        this.mOnlyTimeSlotCheck.Size = new System.Drawing.Size(144, 17);
        this.mOnlyTimeSlotCheck.TabIndex = 12;
        this.mOnlyTimeSlotCheck.Text = "Zeitfilter für die Koordinatenkosntellation";
        this.mOnlyTimeSlotCheck.UseVisualStyleBackColor = true;
        this.mOnlyTimeSlotCheck.CheckedChanged += new System.EventHandler(this.OnOnlyTimeSlotCheckedChanged);
        // 
        // mLoadModeBox
        // 
        this.mLoadModeBox.Controls.Add(this.mHoursText);
        this.mLoadModeBox.Controls.Add(this.mLoadAllRadio);
        this.mLoadModeBox.Controls.Add(this.mHoursRadio);
        this.mLoadModeBox.Controls.Add(this.label4);
        this.mLoadModeBox.Controls.Add(this.label5);
        this.mLoadModeBox.Controls.Add(this.mLinesText);
        this.mLoadModeBox.Controls.Add(this.mLinesRadio);
        this.mLoadModeBox.Enabled = false;
        this.mLoadModeBox.Location = new System.Drawing.Point(3, 233);
        this.mLoadModeBox.Name = "mLoadModeBox";
        this.mLoadModeBox.Size = new System.Drawing.Size(290, 91);
        this.mLoadModeBox.TabIndex = 15;
        this.mLoadModeBox.TabStop = false;
        // 
        // mHoursText
        // 
        this.mHoursText.Location = new System.Drawing.Point(103, 66);
        this.mHoursText.Name = "mVirtualHoursText";
        this.mHoursText.Size = new System.Drawing.Size(52, 20);
        this.mHoursText.TabIndex = 17;
        this.mHoursText.TextChanged += new System.EventHandler(this.mHoursText_TextChanged);
        this.mHoursText.Leave += new System.EventHandler(this.mHoursText_Leave);
        // 
        // mLoadAllRadio
        // 
        this.mLoadAllRadio.AutoSize = true;
        this.mLoadAllRadio.Location = new System.Drawing.Point(6, 20);
        this.mLoadAllRadio.Name = "mLoadAllRadio";
        this.mLoadAllRadio.Size = new System.Drawing.Size(113, 17);
        this.mLoadAllRadio.TabIndex = 13;
        this.mLoadAllRadio.TabStop = true;
        this.mLoadAllRadio.Text = "Alle nachladen";
        this.mLoadAllRadio.UseVisualStyleBackColor = true;
        this.mLoadAllRadio.CheckedChanged += new System.EventHandler(this.OnLoadAllRadioChanged);
        // 
        // mHoursRadio
        // 
        this.mHoursRadio.AutoSize = true;
        this.mHoursRadio.Location = new System.Drawing.Point(6, 66);
        this.mHoursRadio.Name = "mDefaultHoursRadio";
        this.mHoursRadio.Size = new System.Drawing.Size(100, 17);
        this.mHoursRadio.TabIndex = 15;
        this.mHoursRadio.TabStop = true;
        this.mHoursRadio.Text = "Begrenzt auf";
        this.mHoursRadio.UseVisualStyleBackColor = true;
        this.mHoursRadio.CheckedChanged += new System.EventHandler(this.OnHoursRadioChanged);
        // 
        // label4
        // 
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(161, 70);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(47, 13);
        this.label4.TabIndex = 19;
        this.label4.Text = "Zeilen";
        // 
        // label5
        // 
        this.label5.AutoSize = true;
        this.label5.Location = new System.Drawing.Point(161, 45);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(46, 13);
        this.label5.TabIndex = 18;
        this.label5.Text = "Stunden";
        // 
        // mLinesText
        // 
        this.mLinesText.Location = new System.Drawing.Point(103, 43);
        this.mLinesText.Name = "mDefaultHoursText";
        this.mLinesText.Size = new System.Drawing.Size(52, 20);
        this.mLinesText.TabIndex = 16;
        this.mLinesText.TextChanged += new System.EventHandler(this.mLinesText_TextChanged);
        this.mLinesText.Leave += new System.EventHandler(this.mLinesText_Leave);
        // 
        // mLinesRadio
        // 
        this.mLinesRadio.AutoSize = true;
        this.mLinesRadio.Location = new System.Drawing.Point(6, 43);
        this.mLinesRadio.Name = "mVirtualHoursRadio";
        this.mLinesRadio.Size = new System.Drawing.Size(100, 17);
        this.mLinesRadio.TabIndex = 14;
        this.mLinesRadio.TabStop = true;
        this.mLinesRadio.Text = "Begrenzt auf";
        this.mLinesRadio.UseVisualStyleBackColor = true;
        this.mLinesRadio.CheckedChanged += new System.EventHandler(this.OnLinesRadioChanged);
        // 
        // mLabelText
        // 
        this.mLabelText.FormattingEnabled = true;
        this.mLabelText.Location = new System.Drawing.Point(73, 65);
        this.mLabelText.Name = "mLabelText";
        this.mLabelText.Size = new System.Drawing.Size(126, 21);
        this.mLabelText.TabIndex = 11;
        this.mLabelText.DropDown += new System.EventHandler(this.OnLabelComboDropDown);
        this.mLabelText.TextChanged += new System.EventHandler(this.cb_receiver_label_TextChanged);
        // 
        // mUseHttpsCheck
        // 
        this.mUseHttpsCheck.AutoSize = true;
        this.mUseHttpsCheck.Location = new System.Drawing.Point(73, 98);
        this.mUseHttpsCheck.Name = "mShowReceivedCheck";
        this.mUseHttpsCheck.Size = new System.Drawing.Size(126, 17);
        this.mUseHttpsCheck.TabIndex = 12;
        this.mUseHttpsCheck.Text = "Erfolgreich empfangen";
        this.mUseHttpsCheck.UseVisualStyleBackColor = true;
        this.mUseHttpsCheck.CheckedChanged += new System.EventHandler(this.OnShowReceivedCheckChanged);
        // 
        // mReceiveDeviceInfoCheck
        // 
        this.mReceiveDeviceInfoCheck.AutoSize = true;
        this.mReceiveDeviceInfoCheck.Location = new System.Drawing.Point(13, 331);
        this.mReceiveDeviceInfoCheck.Name = "mReceiveDeviceInfoCheck";
        this.mReceiveDeviceInfoCheck.Size = new System.Drawing.Size(156, 17);
        this.mReceiveDeviceInfoCheck.TabIndex = 13;
        this.mReceiveDeviceInfoCheck.Text = "Zusätzliche Informationen über das Sender-Gerät erhalten";
        this.mReceiveDeviceInfoCheck.UseVisualStyleBackColor = true;
        this.mReceiveDeviceInfoCheck.CheckedChanged += new System.EventHandler(this.OnReceiveDeviceInfoCheckChanged);
        // 
        // mLoginGroup
        // 
        this.mLoginGroup.Controls.Add(this.mPasswordText);
        this.mLoginGroup.Controls.Add(this.mLoginText);
        this.mLoginGroup.Controls.Add(this.label3);
        this.mLoginGroup.Controls.Add(this.label2);
        this.mLoginGroup.Enabled = false;
        this.mLoginGroup.Location = new System.Drawing.Point(3, 333);
        this.mLoginGroup.Name = "mTimeSlotGroup";
        this.mLoginGroup.Size = new System.Drawing.Size(290, 75);
        this.mLoginGroup.TabIndex = 14;
        this.mLoginGroup.TabStop = false;
        // 
        // mPasswordText
        // 
        this.mPasswordText.Location = new System.Drawing.Point(88, 46);
        this.mPasswordText.Name = "mPasswordText";
        this.mPasswordText.Size = new System.Drawing.Size(100, 20);
        this.mPasswordText.TabIndex = 18;
        this.mPasswordText.UseSystemPasswordChar = true;
        this.mPasswordText.TextChanged += new System.EventHandler(this.OnPasswordChanged);
        // 
        // mLoginText
        // 
        this.mLoginText.Location = new System.Drawing.Point(88, 20);
        this.mLoginText.Name = "mLoginText";
        this.mLoginText.Size = new System.Drawing.Size(100, 20);
        this.mLoginText.TabIndex = 16;
        this.mLoginText.TextChanged += new System.EventHandler(this.OnLoginChanged);
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(26, 49);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(53, 13);
        this.label3.TabIndex = 17;
        this.label3.Text = "Password";
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(6, 20);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(78, 13);
        this.label2.TabIndex = 15;
        this.label2.Text = "Loginname/ID";
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(8, 68);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(63, 13);
        this.label1.TabIndex = 10;
        this.label1.Text = "Abonnieren";
        // 
        // mPortText
        // 
        this.mPortText.Location = new System.Drawing.Point(235, 12);
        this.mPortText.Name = "mEndingTimeText";
        this.mPortText.Size = new System.Drawing.Size(50, 20);
        this.mPortText.TabIndex = 9;
        this.mPortText.TextChanged += new System.EventHandler(this.mPortText_TextChanged);
        // 
        // mHostText
        // 
        this.mHostText.Location = new System.Drawing.Point(73, 12);
        this.mHostText.Name = "mStartingTimeText";
        this.mHostText.Size = new System.Drawing.Size(126, 20);
        this.mHostText.TabIndex = 7;
        this.mHostText.TextChanged += new System.EventHandler(this.mHostText_TextChanged);
        // 
        // label7
        // 
        this.label7.AutoSize = true;
        this.label7.Location = new System.Drawing.Point(205, 15);
        this.label7.Name = "label7";
        this.label7.Size = new System.Drawing.Size(29, 13);
        this.label7.TabIndex = 8;
        this.label7.Text = "bis";
        // 
        // label6
        // 
        this.label6.AutoSize = true;
        this.label6.Location = new System.Drawing.Point(28, 15);
        this.label6.Name = "label6";
        this.label6.Size = new System.Drawing.Size(41, 13);
        this.label6.TabIndex = 6;
        this.label6.Text = "Datum";
        // 
        // mCancelButton
        // 
        this.mCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.mCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.mCancelButton.Location = new System.Drawing.Point(239, 468);
        this.mCancelButton.Name = "mCancelButton";
        this.mCancelButton.Size = new System.Drawing.Size(75, 23);
        this.mCancelButton.TabIndex = 23;
        this.mCancelButton.Text = "Abbrechen";
        this.mCancelButton.UseVisualStyleBackColor = true;
        this.mCancelButton.Click += new System.EventHandler(this.mButtonCancel_Click);
        // 
        // mOKButton
        // 
        this.mOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.mOKButton.Location = new System.Drawing.Point(160, 468);
        this.mOKButton.Name = "mOKButton";
        this.mOKButton.Size = new System.Drawing.Size(75, 23);
        this.mOKButton.TabIndex = 22;
        this.mOKButton.Text = "&OK";
        this.mOKButton.UseVisualStyleBackColor = true;
        this.mOKButton.Click += new System.EventHandler(this.mButtonOK_Click);
        // 
        // mACKrequiredCheck
        // 
        this.mACKrequiredCheck.AutoSize = true;
        this.mACKrequiredCheck.Location = new System.Drawing.Point(10, 47);
        this.mACKrequiredCheck.Name = "mACKrequiredCheck";
        this.mACKrequiredCheck.Size = new System.Drawing.Size(203, 17);
        this.mACKrequiredCheck.TabIndex = 26;
        this.mACKrequiredCheck.Text = "Telegramme erst nach Download löschen";
        this.mACKrequiredCheck.UseVisualStyleBackColor = true;
        // 
        // AlarmSettingsForm
        // 
        this.AcceptButton = this.mOKButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.mCancelButton;
        this.ClientSize = new System.Drawing.Size(315, 494);
        this.Controls.Add(this.mCancelButton);
        this.Controls.Add(this.mOKButton);
        this.Controls.Add(this.mCfgNameText);
        this.Controls.Add(this.mNameLabel);
        this.Controls.Add(this.mOnlyRangeCheck);
        this.Controls.Add(this.mTelegrammRangeBox);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SmptFilterSettingsDlg";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Filtersetup SMPT-Telegramme";
        this.Load += new System.EventHandler(this.AlarmSettingsForm_Load);
        this.mTelegrammRangeBox.ResumeLayout(false);
        this.pnl_settings.ResumeLayout(false);
        this.pnl_settings.PerformLayout();
        this.grb_range_alarm.ResumeLayout(false);
        this.grb_range_alarm.PerformLayout();
        this.mLoadModeBox.ResumeLayout(false);
        this.mLoadModeBox.PerformLayout();
        this.mLoginGroup.ResumeLayout(false);
        this.mLoginGroup.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion
}
