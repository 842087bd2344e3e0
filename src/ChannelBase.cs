/*
 * Keeps a channel's identity and common settings (unique id, alarm kind, label, enabled flag and a
 * last-seen value) and mirrors most changes into an optional configuration storage. Each setter
 * updates its field and, when storage is attached, writes the matching key at once. LoadSettings
 * and SaveSettings move the four persisted values between the fields and storage in bulk. The
 * last-seen value lives only in memory. The *Variables properties list the persisted keys with
 * their defaults, so they must stay in step with the key strings used by load and save.
 */
using System;
using BosMon;
using BosMon.Utils;
using BosMon.Prefs;
using BosMon.Exceptions;
using System.Runtime.CompilerServices;
using BosMon.Data;

partial class ChannelBase
{

    /// <summary>
    /// Zero means no id yet. SetUniqueId accepts only positive values, and LoadSettings replaces a
    /// stored zero or negative value with a fresh one.
    /// </summary>
    int uniqueId;

    ChannelBase.AlarmState kind;

    IBosMonConfigurationStorage storage;

    bool enabled = true;

    string label = "Telegram.Net";

    /// <summary>
    /// Starts at -1 and stays in memory only: neither SaveSettings nor LoadSettings touches it, and
    /// SetLastSeen writes nothing to storage.
    /// </summary>
    long lastSeen = -1;

    public ChannelBase(ChannelBase.AlarmState t)
    {

        // Storage is still null at this point, so the new id is generated but not written anywhere
        // until storage is attached and saved.
        CreateUniqueId();

        kind = t;

    }


    /// <summary>
    /// A channel bound to storage keeps uniqueId at zero until LoadSettings or SetUniqueId
    /// supplies one.
    /// </summary>
    public ChannelBase(IBosMonConfigurationStorage s, ChannelBase.AlarmState t)
    {

        if (s == null)
        {
            throw new BosMonArgumentNullException();
        }

        storage = s;

        kind = t;

    }



    public virtual long GetLastSeen()
    {
        return lastSeen;
    }


    public virtual void SetLastSeen(long p)
    {
        lastSeen = p;
    }



    public virtual bool GetEnabled()
    {
        return enabled;
    }


    public virtual void SetEnabled(bool p)
    {

        enabled = p;

        IBosMonConfigurationStorage configurationStorage = storage;

        if (configurationStorage != null)
        {
            configurationStorage.Write("TelegramNet_Enabled", p);
        }
    }





    public virtual int GetUniqueId()
    {
        return uniqueId;
    }


    public virtual void SetUniqueId(int p)
    {

        // Rejects zero and negative ids with BosMonArgumentException before any field or storage
        // changes.
        if (p <= 0)
        {
            throw new BosMonArgumentException();
        }

        uniqueId = p;

        // Goes through the virtual GetStorage rather than the field, so an override of GetStorage
        // decides where the id is written.
        IBosMonConfigurationStorage configurationStorage = GetStorage();

        if (configurationStorage != null)
        {
            configurationStorage.Write("UID", p);
        }
    }




    public ChannelBase.AlarmState GetKind()
    {
        return kind;
    }


    protected void SetKind(ChannelBase.AlarmState p)
    {

        kind = p;

        IBosMonConfigurationStorage configurationStorage = storage;

        if (configurationStorage != null)
        {
            configurationStorage.Write(StringTable.Get(-1719609093), (int)p);
        }
    }








    public virtual string GetLabel()
    {

        // An empty label falls back to the default name. A null label is not equal to
        // string.Empty, so it is returned as null.
        if (label != string.Empty)
        {
            return label;
        }

        return "Telegram.Net";
    }


    public virtual void SetLabel(string p)
    {

        label = p;

        IBosMonConfigurationStorage configurationStorage = storage;

        if (configurationStorage != null)
        {
            configurationStorage.Write("TelegramNet_SourceName", p);
        }
    }





    public virtual IBosMonConfigurationStorage GetStorage()
    {
        return storage;
    }


    public virtual void SetStorage(IBosMonConfigurationStorage p)
    {
        storage = p;
        // Pushes every persisted field into the newly attached storage in one go; with null
        // storage nothing is written.
        SaveSettings();
    }






    /// <summary>
    /// Copies through the getters, so an empty source label arrives as the default name. Storage is
    /// not copied and nothing is written to it.
    /// </summary>
    protected virtual void CopyFrom(ChannelBase p)
    {

        uniqueId = p.GetUniqueId();

        kind = p.GetKind();

        label = p.GetLabel();

        enabled = p.GetEnabled();

        lastSeen = p.GetLastSeen();

    }


    void CreateUniqueId()
    {

        // Used at construction and when loading finds no valid id; the id is written back only if
        // storage is already attached.
        uniqueId = Misc.CreateUID();

        IBosMonConfigurationStorage configurationStorage = storage;

        if (configurationStorage != null)
        {
            configurationStorage.Write("UID", uniqueId);
        }
    }





    protected virtual void LoadSettings()
    {

        IBosMonConfigurationStorage configurationStorage = storage;

        if (configurationStorage != null)
        {

            uniqueId = configurationStorage.ReadInteger("UID");

            label = configurationStorage.ReadString("TelegramNet_SourceName");

            enabled = configurationStorage.ReadBoolean("TelegramNet_Enabled");

            // Only the kind read is guarded. Any exception there falls back to the enum's zero
            // value, while failures reading the other three keys propagate to the caller.
            try
            {
                kind = (ChannelBase.AlarmState)configurationStorage.ReadInteger(StringTable.Get(-1719609093));
            }
            catch (Exception)
            {
                kind = default(ChannelBase.AlarmState);
            }


            // Example: a stored UID of 0, the IntVariables default, takes this branch, and a new
            // id is created and written under UID at once.
            if (uniqueId <= 0)
            {
                CreateUniqueId();
            }


        }
    }


    protected virtual void SaveSettings()
    {

        IBosMonConfigurationStorage configurationStorage = storage;

        if (configurationStorage != null)
        {

            // The last-seen value is not among the four keys written.
            configurationStorage.Write("UID", uniqueId);

            configurationStorage.Write("TelegramNet_Enabled", enabled);

            configurationStorage.Write("TelegramNet_SourceName", label);

            configurationStorage.Write(StringTable.Get(-1719609093), (int)kind);
        }
    }





    /// <summary>
    /// Keys and defaults must match the strings used in LoadSettings and SaveSettings.
    /// </summary>
    public virtual TKeyVal<bool>[] BoolVariables
    {
        get
        {
            return  new TKeyVal<bool>[]
            {
                new TKeyVal<bool>("TelegramNet_Enabled", true)
            };
        }
    }



    /// <summary>
    /// UID defaults to 0, which LoadSettings treats as missing; the kind key defaults to -1.
    /// </summary>
    public virtual TKeyVal<int>[] IntVariables
    {
        get
        {
            return  new TKeyVal<int>[]
            {
                new TKeyVal<int>("UID", 0),
                new TKeyVal<int>(StringTable.Get(-1719609093), -1)
            };
        }
    }



    /// <summary>
    /// No long or section keys are declared, and callers get null here rather than an empty array.
    /// </summary>
    public virtual TKeyVal<long>[] LongVariables
    {
        get
        {
            return null;
        }
    }


    public virtual TKeyVal<string>[] StringVariables
    {
        get
        {
            return new TKeyVal<string>[]
            {
                new TKeyVal<string>("TelegramNet_SourceName", "Telegram.Net")
            };
        }
    }



    public virtual TKeyVal<bool>[] Sections
    {
        get
        {
            return null;
        }
    }
}
