/*
 * Holds the settings of one message action and mirrors them into an optional
 * IBosMonConfigurationStorage. These settings are the account entries, tag ids, activation mode,
 * priority, location and message texts. The storage constructor applies this object's template and
 * then loads every value through InternalRead. Assigning Storage later writes everything through
 * InternalSave. Setters update the field and then pass the value to storage, though the message
 * texts are passed on only while autoSave is on. Account entries live in numbered sub-sections
 * plus a count key, and SetAccounts and InternalSave both renumber them from zero.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TelegramsEvents;
using TelegramsEvents.Actions;
using TelegramsEvents.Prefs;
using BosMon.Data.Location;
using BosMon.Data.Variables;
using BosMon.UserManagement;
using BosMon.Prefs;
using BosMon.Utils;
using BosMon.Exceptions;
using System.Collections.Generic;

internal sealed partial class PrefsActionSettings : TelegramsEvents.Prefs.ActionSettings, IBosMonConfigurationTemplate, TelegramsEvents.Prefs.IActionSettings, ICloneable
{
    /// <summary>
    /// Stored by member name through ToString and read back with a case-insensitive parse, so
    /// renaming a member changes the stored text, and old text that no longer parses loads as
    /// Manual.
    /// </summary>
    public enum ActivationMode : int
    {
        Manual = 0,
        Tags = 1
    }

    private bool autoSave;
    private AlarmPriority priority;
    private ILocation messageLocation;
    private IBosMonConfigurationStorage settingsStorage;
    private ActionExecutor actionProvider;
    private AccountEntry[] accounts;
    private ActivationMode activationMode;
    private bool enabled = true;
    private string details = string.Empty;
    private string standardMessage = string.Empty;
    private string optionalMessageTitle = string.Empty;
    private string subject = string.Empty;
    private LazyAccountTagsArray tags = new LazyAccountTagsArray();

    /// <summary>
    /// Creates an instance with no storage; attaching one later through Storage writes all current
    /// values.
    /// </summary>
    public PrefsActionSettings(ActionExecutor actionProvider, TelegramsEvents.Prefs.IAlarmSettings parent)
        : base(StringTable.ie(-1719602120), parent)
    {
        if (actionProvider == null) throw new BosMonArgumentNullException();
        this.actionProvider = actionProvider;
        this.settingsStorage = null;
    }

    public PrefsActionSettings(ActionExecutor actionProvider, TelegramsEvents.Prefs.IAlarmSettings parent, IBosMonConfigurationStorage storage)
        : base(StringTable.ie(-1719602120), parent)
    {
        // Storage is assigned before ApplyTemplate because the Sections template reads the stored
        // account count from settingsStorage.
        if (storage == null || actionProvider == null) throw new BosMonArgumentNullException();
        this.actionProvider = actionProvider;
        this.settingsStorage = storage;
        storage.ApplyTemplate(this);
        InternalRead();
    }

    public AccountEntry[] GetAccounts()
    {
        return this.accounts;
    }

    /// <summary>
    /// Without storage this only replaces the array; with storage the old sections are dropped and
    /// the new entries are given fresh sections.
    /// </summary>
    public void SetAccounts(AccountEntry[] value)
    {
        var index = 0;
        if (settingsStorage != null)
        {
            // suspend update on each write/remove operation
            settingsStorage.SuspendSave();
            try
            {
                // Remove old settings (if any) from storage
                if (accounts != null)
                {
                    // Old sections are removed through each entry's own Storage reference before
                    // the array is replaced.
                    foreach (var _section in accounts)
                        settingsStorage.RemoveSection(_section.Storage);
                }
                // replace instance variable
                accounts = value;
                // rewrite to storage (if required)
                if (accounts != null)
                {
                    foreach (var section in accounts)
                    {
                        // Sections are renumbered from zero in array order; for example, three
                        // entries get the prefix with 0, 1 and 2 appended and a stored count of 3,
                        // while a null array writes a count of 0.
                        if (settingsStorage.SectionExists(StringTable.ie(-1719607646) + index))
                            settingsStorage.RemoveSection(StringTable.ie(-1719607646) + index);
                        // re-add section to storage
                        section.Storage = settingsStorage.AddSection(StringTable.ie(-1719607646) + index);
                        ++index;
                    }
                }
                settingsStorage.Write(StringTable.ie(-1719607629), index);
            }
            finally
            {
                settingsStorage.ResumeSave();
            }
        }
        else
            accounts = value;
    }

    public IAccountTag[] GetAccountTags() => tags.Values;

    public void SetAccountTags(IAccountTag[] value)
    {
        tags.Values = value;
        // Only the tag ids are persisted, joined into one string; InternalRead splits that string
        // back into integer ids.
        settingsStorage.WriteIfNotNull(
            StringTable.ie(-1719607679),
            ArrayEx.Concat(
                StringTable.ie(-1719607652),
                value.Select(t => t.Id),
                true
            )
        );
    }

    public ActivationMode GetActivationMode() => this.activationMode;

    public void SetActivationMode(ActivationMode value)
    {
        this.activationMode = value;
        // The mode is stored by name, not by its numeric value.
        settingsStorage.WriteIfNotNull(StringTable.ie(-1719607660), value.ToString());
    }

    public TelegramsEvents.Actions.IActionProvider ActionProvider => this.actionProvider;

    #region --------------------- Action Parameters ---------------------

    public int GetVersion() => 8;

    public IBosMonConfigurationStorage Storage
    {
        get => this.settingsStorage;
        // A non-null storage receives the full current state via InternalSave; assigning null
        // detaches the object without writing.
        set
        {
            this.settingsStorage = value;
            if (value != null) InternalSave();
        }
    }

    public bool Enabled
    {
        get => this.enabled;
        set
        {
            this.enabled = value;
            settingsStorage.WriteIfNotNull(StringTable.ie(-1719607560), value);
        }
    }

    public AlarmPriority GetPriority()
    {
        return this.priority;
    }

    public void SetPriority(AlarmPriority value)
    {
        this.priority = value;
        // Priority is stored as its integer value and cast back in InternalRead.
        settingsStorage.WriteIfNotNull(StringTable.ie(-1719607606), (int)value);
    }

    public ILocation GetLocation()
    {
        return this.messageLocation;
    }

    public void SetLocation(ILocation value)
    {
        this.messageLocation = value;
        // A null location is saved as an empty string, which InternalRead turns back into null.
        if (value == null) settingsStorage.WriteIfNotNull(StringTable.ie(-1719607585), string.Empty);
        else settingsStorage.WriteIfNotNull(StringTable.ie(-1719607585), value.ToString(StringTable.ie(-1719607512)));
    }

    public string GetMessageText()
    {
        return this.optionalMessageTitle;
    }

    public void SetMessageText(string value)
    {
        this.optionalMessageTitle = value;
        // The text is passed to storage only while autoSave is on; otherwise the change stays in
        // memory.
        if (autoSave) settingsStorage.WriteIfNotNull(StringTable.ie(-1719602014), value);
    }

    public string GetMessageTemplate()
    {
        return this.standardMessage;
    }

    public void SetMessageTemplate(string value)
    {
        this.standardMessage = value;
        if (autoSave) settingsStorage.WriteIfNotNull(StringTable.ie(-1719602086), value);
    }

    public void SetDescription(string value)
    {
        Description = value;
        if (autoSave) settingsStorage.WriteIfNotNull(StringTable.ie(-1719602020), value);
    }

    public string GetDetails()
    {
        return this.details;
    }

    public void SetDetails(string value)
    {
        this.details = value;
        if (autoSave) settingsStorage.WriteIfNotNull(StringTable.ie(-1719602038), value);
    }

    public string GetSubject()
    {
        return this.subject;
    }

    public void SetSubject(string value)
    {
        this.subject = value;
        if (autoSave) settingsStorage.WriteIfNotNull(StringTable.ie(-1719601927), value);
    }

    public bool GetAutoSave()
    {
        return this.autoSave;
    }

    public void SetAutoSave(bool value)
    {
        this.autoSave = value;
        // The flag itself is passed to storage whatever its value, unlike the texts it governs.
        settingsStorage.WriteIfNotNull(StringTable.ie(-1719607520), value);
    }

    #endregion

    public override string Name
    {
        get
        {
            // Without accounts the plain label is shown; otherwise the count is appended in
            // parentheses, e.g. two entries give the label followed by " (2)".
            if (accounts == null)
                return "Solomon Message";
            string count = accounts.Length.ToString(System.Globalization.NumberFormatInfo.CurrentInfo);
            return $"Solomon Message ({count})";
        }
    }

    private void InternalRead()
    {
        this.enabled = settingsStorage.ReadBoolean(StringTable.ie(-1719607560));
        this.tags.Ids = ArrayEx.ExplodeInt(StringTable.ie(-1719607652), settingsStorage.ReadString(StringTable.ie(-1719607679)));

        // Read attached sections count
        int sectionsCount = settingsStorage.ReadInteger(StringTable.ie(-1719607629));
        // Entries are loaded from the numbered sections up to the stored count.
        var converted = new List<AccountEntry>(sectionsCount);
        // Read attached sections
        for (int index = 0; index < sectionsCount; ++index)
        {
            try
            {
                converted.Add(new AccountEntry(settingsStorage.GetSection(StringTable.ie(-1719607646) + index)));
            }
            catch (Exception ex)
            {
                // A section that fails to load is logged and skipped, so accounts can end up
                // shorter than the stored count; with count 3 and section 1 failing, the entries
                // from sections 0 and 2 remain.
                BosMonLog.WriteLine(LogSeverity.Error, StringTable.ie(-1719607459), StringTable.ie(-1719607791), StringTable.ie(-1719607390) + ex.Message);
            }
        }
        this.accounts = converted.ToArray();

        // Read message location
        string locationText = settingsStorage.ReadString(StringTable.ie(-1719607585));
        if (locationText.Length == 0) messageLocation = null;
        else messageLocation = Location.FromString(locationText);
        // Read priority
        priority = (AlarmPriority)settingsStorage.ReadInteger(StringTable.ie(-1719607606));
        // Read auto-save option and the stored texts
        if ((autoSave = settingsStorage.ReadBoolean(StringTable.ie(-1719607520), false)) == true)
        {
            Description = settingsStorage.ReadString(StringTable.ie(-1719602020), string.Empty);
            details = settingsStorage.ReadString(StringTable.ie(-1719602038), string.Empty);
            subject = settingsStorage.ReadString(StringTable.ie(-1719601927), string.Empty);
            optionalMessageTitle = settingsStorage.ReadString(StringTable.ie(-1719602014), string.Empty);
            standardMessage = settingsStorage.ReadString(StringTable.ie(-1719602086), string.Empty);
        }
        // Text that does not parse as a member name falls back to Manual.
        if (!Enum.TryParse<ActivationMode>(settingsStorage.ReadString(StringTable.ie(-1719607660), ActivationMode.Manual.ToString()), true, out activationMode))
            activationMode = ActivationMode.Manual;
    }

    /// <summary>
    /// Writes the whole state, including the same version value GetVersion returns, and rebuilds
    /// the account sections with the same numbering as SetAccounts.
    /// </summary>
    private void InternalSave()
    {
        // Write attached sections count
        int index = 0;
        settingsStorage.Write(StringTable.ie(-1719607421), 8);
        settingsStorage.Write(StringTable.ie(-1719607560), enabled);
        // Write storages & attached sections
        if (accounts != null)
        {
            foreach (AccountEntry attached in accounts)
            {
                // Remove section
                if (settingsStorage.SectionExists(StringTable.ie(-1719607646) + index))
                    settingsStorage.RemoveSection(StringTable.ie(-1719607646) + index);
                // re-add section to storage
                attached.Storage = settingsStorage.AddSection(StringTable.ie(-1719607646) + index);
                // continue with next index
                ++index;
            }
        }
        settingsStorage.Write(StringTable.ie(-1719607629), index);
        // Messages location
        if (messageLocation != null) settingsStorage.Write(StringTable.ie(-1719607585), messageLocation.ToString(StringTable.ie(-1719607512)));
        else settingsStorage.Write(StringTable.ie(-1719607585), string.Empty);
        // Priority
        settingsStorage.Write(StringTable.ie(-1719607606), (int)priority);
        // When autoSave is off neither the flag nor the texts are written, so storage keeps
        // whatever it already held under those keys.
        if (autoSave)
        {
            settingsStorage.Write(StringTable.ie(-1719607520), autoSave);
            settingsStorage.Write(StringTable.ie(-1719602020), Description);
            settingsStorage.Write(StringTable.ie(-1719602038), details);
            settingsStorage.Write(StringTable.ie(-1719601927), subject);
            settingsStorage.Write(StringTable.ie(-1719602014), optionalMessageTitle);
            settingsStorage.Write(StringTable.ie(-1719602086), standardMessage);
        }
        settingsStorage.Write(StringTable.ie(-1719607660), activationMode.ToString());
        // If tags or its Values is null, null is passed on in place of the id sequence.
        settingsStorage.Write(StringTable.ie(-1719607679), ArrayEx.Concat(StringTable.ie(-1719607652), tags?.Values?.Select(t => t.Id), true));
    }

    public DialogResult EditAction() => actionProvider.ShowEditor(this);

    /// <summary>
    /// Forwards the event to the action provider with the variables collection and any serializable
    /// extra data from the event arguments, or null when there is none.
    /// </summary>
    public void ExecuteAction(AlarmEvent message, string triggerName, AlarmEventArgs eventArgs)
    {
        var additionalInfoA = eventArgs.GetAdditionalData<BosMon.Data.Serialization.IBosMonSerializable>();
        var additionalInfoB = eventArgs.GetAdditionalData<IVariablesCollection>();
        if (additionalInfoA != null)
            actionProvider.ProcessEvent(message, triggerName, this, additionalInfoB, additionalInfoA);
        else actionProvider.ProcessEvent(message, triggerName, this, additionalInfoB, null);
    }


    #region --------------------- BosMonConfigurationManager.Template ---------------------

    /// <summary>
    /// Default keys and values that ApplyTemplate receives in the storage constructor; Enabled
    /// defaults to true and the activation mode to Manual.
    /// </summary>
    public TKeyVal<bool>[] BoolVariables => new TKeyVal<bool>[]
    {
        new TKeyVal<bool>(StringTable.ie(-1719607560), true)
    };

    public TKeyVal<int>[] IntVariables => new TKeyVal<int>[]
    {
        new TKeyVal<int>(StringTable.ie(-1719607629), default(int)),
        new TKeyVal<int>(StringTable.ie(-1719607421), -1),
        new TKeyVal<int>(StringTable.ie(-1719607606), default(int))
    };

    public TKeyVal<long>[] LongVariables => null;

    public TKeyVal<string>[] StringVariables => new TKeyVal<string>[]
    {
        new TKeyVal<string>(StringTable.ie(-1719607585), string.Empty),
        new TKeyVal<string>(StringTable.ie(-1719607679), string.Empty),
        new TKeyVal<string>(StringTable.ie(-1719607660), ActivationMode.Manual.ToString()),
    };

    /// <summary>
    /// Declares one section per stored account, with a missing count read as 0 and a negative count
    /// clamped to 0; a count of 2 yields the prefix with 0 and 1 appended.
    /// </summary>
    public TKeyVal<bool>[] Sections
    {
        get
        {
            // Read attached sections count
            int sectionsCount = settingsStorage.ReadInteger(StringTable.ie(-1719607629), 0);
            if (sectionsCount < 0) sectionsCount = 0;
            var template = new List<TKeyVal<bool>>(sectionsCount);
            for (int index = 0; index < sectionsCount; ++index)
                template.Add(new TKeyVal<bool>(StringTable.ie(-1719607646) + index, true));
            return template.ToArray();
        }
    }

    #endregion

    public object Clone()
    {
        // MemberwiseClone is shallow, so the clone shares the accounts array and location with the
        // original. Clearing its storage keeps the clone's setters from writing into the
        // original's storage.
        PrefsActionSettings @new = (PrefsActionSettings)MemberwiseClone();
        @new.settingsStorage = null;
        // A new tags object holding the same ids keeps tag changes on the clone from altering the
        // original.
        @new.tags = new LazyAccountTagsArray { Ids = tags.Ids };
        return @new;
    }
}
