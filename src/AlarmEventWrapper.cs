/*
 * Presents an alarm to mobile clients: the action's texts supply speech, ringtone, description,
 * response and flags, and the content is passed through. One constructor takes the alarm's id,
 * action and content. The other rebuilds the wrapper from JSON by finding the action id among the
 * alarm plug-in's alarms and parsing the telegram. GetSerializedData picks long or short keys from
 * the Numeric flag, and TelegramExtraInfo's options decide whether the action id and the texts are
 * written.
 */
using BosMon.Data.Serialization;
using BosMon.Data.Telegrams;
using BosMon.Data.Variables;
using BosMon.Exceptions;
using BosMon.Utils;
using BosMon.Data.Location;
using TelegramsEvents;
using TelegramsEvents.Prefs;

internal sealed class AlarmEventWrapper : TelegramNetIO.IMobileEvent, IBosMonSerializable
{
    private readonly PrefsActionSettings m_action;
    private readonly IVariablesCollection m_variables;
    private readonly IBosMonSerializable m_content;
    private readonly int m_id;
    private ILocation m_location;

    /// <summary>
    /// Variables may be null; the action and the content may not.
    /// </summary>
    public AlarmEventWrapper(int id, PrefsActionSettings action, IVariablesCollection variables, IBosMonSerializable content)
    {
        if (action == null)
            throw new BosMonArgumentNullException();

        if (content == null)
            throw new BosMonArgumentNullException();

        this.m_action = action;
        this.m_variables = variables;
        this.m_content = content;
        this.m_id = id;
    }

    /// <summary>
    /// Only the keys "i", "a" and "t" are read, and the others are ignored; the id stays 0 without
    /// "i". When "t" is seen, the telegram is parsed from the whole object.
    /// </summary>
    public AlarmEventWrapper(JsonObject json, IVariablesCollection coll)
    {
        this.m_variables = coll;

        foreach (var pair in json)
        {
            switch (pair.Key)
            {
                case "i":
                    m_id = int.Parse(pair.Value.ToString());
                    break;

                case "a":

                    // A non-numeric action id makes int.Parse throw.
                    int actid = int.Parse(pair.Value.ToString());

                    foreach (IAlarmSettings ala in TelegramsEventsPlugin.GetInstance().AlarmSettings)
                    {
                        foreach (IActionSettings ac in ala.ActionSettings)
                        {
                            // Only PrefsActionSettings match, so an action of another type with
                            // that id is skipped.
                            if (ac.Id == actid && ac is PrefsActionSettings)
                            {
                                m_action = (PrefsActionSettings)ac;
                                break;
                            }
                        }

                        // Leaves the outer loop too, so the first match in alarm order wins.
                        if (m_action != null)
                            break;
                    }

                    break;

                case "t":

                    if (JsonTelegramFactory.TryFromJson(json, 0, out ITelegram t, null, null, false))
                    {
                        m_content = t;
                    }

                    break;
            }
        }

        // An action id that matches nothing, a missing key or a telegram that cannot be parsed
        // ends in BosMonFormatException.
        if (m_content == null || m_action == null)
           throw new BosMonFormatException();
    }

    #region IMobileEvent Members

    public int Id
    {
        get { return m_id; }
    }

    /// <summary>
    /// Null until SetLocation is called.
    /// </summary>
    public ILocation Location
    {
        get { return m_location; }
    }

    /// <summary>
    /// Sets the location of this telegram
    /// </summary>
    public void SetLocation(ILocation l)
    {
        m_location = l;
    }

    public IVariablesCollection Variables
    {
        get { return m_variables; }
    }

    public string Speech
    {
        get { return m_action.GetDetails(); }
    }

    public IBosMonSerializable Content
    {
        get { return m_content; }
    }

    public string Ringtone
    {
        get { return m_action.GetMessageText(); }
    }

    public string Description
    {
        get { return m_action.Description; }
    }

    public int Flags
    {
        get
        {
            // The action's subject text is parsed: "5" gives 5, and "" or "x" gives 0.
            return int.TryParse(m_action.GetSubject(), out int i) ? i : 0;
        }
    }

    public string Response
    {
        get { return m_action.GetMessageTemplate(); }
    }

    #endregion IMobileEvent Members

    #region IBosMonSerializable Members

    public void GetSerializedData(IBosMonSerializationWriter sw, IBosMonSerializationAdditionalInfo a)
    {
        // With no info, the keys are short, the action id is left out and the texts are written.
        // With TelegramExtraInfo where OptionOne is true and OptionTwo false, the action id is
        // written and the texts are skipped.
        bool numeric = a != null && a.Numeric;
        bool withActionId = a is TelegramExtraInfo && ((TelegramExtraInfo)a).OptionOne;
        bool withExtended = !(a is TelegramExtraInfo) || ((TelegramExtraInfo)a).OptionTwo;

        sw.Begin();

        // serialize ID

        if (Id != 0)
            sw.Write(numeric ? "Id" : "i", Id.ToString());

        // serialize action ID

        if (withActionId)
            sw.Write(numeric ? "ActionId" : "a", m_action.Id);

        // Each text is written only when it is non-empty.
        if (withExtended)
        {
            // serialize {Response, Ringtone, Speech, Description}

            if (!string.IsNullOrEmpty(Response))
                sw.Write(numeric ? "Response" : "r", Response);

            if (!string.IsNullOrEmpty(Ringtone))
                sw.Write(numeric ? "Ringtone" : "n", Ringtone);

            if (!string.IsNullOrEmpty(Speech))
                sw.Write(numeric ? "Speech" : "s", Speech);

            if (!string.IsNullOrEmpty(Description))
                sw.Write(numeric ? "Description" : "d", Description);
        }

        // Flags of 0 are left out.
        if (Flags != 0)
            sw.Write(numeric ? "Flags" : "flags", Flags);

        // serialize content

        sw.Write(Content.GetSerializedObjectName(a), Content, a);

        sw.End();
    }

    public string GetSerializedObjectName(IBosMonSerializationAdditionalInfo a)
    {
        // Numeric info gives "1"; none or non-numeric gives "me".
        return a?.Numeric == true ? "1" : "me";
    }

    #endregion IBosMonSerializable Members
}
