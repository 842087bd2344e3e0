/*
 * Represents one stored alarm event for mobile clients: an id, text fields such as speech,
 * ringtone, description and response, flags, an optional location, a variables collection and the
 * telegram that is its content. It is built either directly from its parts or by reading a JSON
 * object key by key. GetSerializedData writes it back using either the named keys or the numeric
 * codes, depending on the state passed in. Location is the only value that can change after
 * construction, through SetLocation.
 */
using BosMon.Data.Location;
using BosMon.Data.Serialization;
using BosMon.Data.Telegrams;
using BosMon.Data.Variables;
using BosMon.Exceptions;
using BosMon.Utils;
using System;
using System.Globalization;
using TelegramNetIO;

using Resources = TelegramNetIO.Resources;

/// <summary>
/// Mobile event for BosMon
/// </summary>
sealed class MobileEvent : IMobileEvent, IBosMonSerializable
{
    private readonly int _id;
    private string _speech;
    private string _ringtone;
    private string _description;
    private readonly IBosMonSerializable _telegram;
    private int _flags;
    private string _response;
    private ILocation _location=null;
    private IVariablesCollection _variables;

    /// <summary>
    /// This constructor keeps the id, speech, variables and telegram; the other fields stay unset.
    /// </summary>
    public MobileEvent(int id, string speech, IVariablesCollection variables, ITelegram telegram)
    {
        this._id = id;
        this._speech = speech;
        this._variables = variables;
        this._telegram = telegram;
    }

    public MobileEvent(JsonObject json, IVariablesCollection variables)
    {
        this._variables = variables;
        // Keys not handled below are ignored, and a missing key leaves its field at the default of
        // 0 or null.
        foreach (var kvp in json)
        {
            switch (kvp.Key)
            {
                case Resources.Resources.strStoredEventId:
                    // int.Parse uses the current culture and throws for text that is not an
                    // integer, so a bad id or flags value stops construction.
                    this._id = int.Parse(kvp.Value.ToString());
                    break;
                case Resources.Resources.strStoredEventSpeech:
                    this._speech = kvp.Value.ToString();
                    break;
                case Resources.Resources.strStoredEventRingtone:
                    this._ringtone = kvp.Value.ToString();
                    break;
                case Resources.Resources.strStoredEventDescription:
                    this._description = kvp.Value.ToString();
                    break;
                case Resources.Resources.strStoredEventFlags:
                    this._flags = int.Parse(kvp.Value.ToString());
                    break;
                case Resources.Resources.strStoredEventResponse:
                    this._response = kvp.Value.ToString();
                    break;
                // The telegram is built by JsonTelegramFactory from the json object. If that
                // fails, the field stays null and the check after the loop rejects the whole
                // event.
                case Resources.Resources.strStoredEventContent:
                    ITelegram telegram;
                    if (JsonTelegramFactory.TryFromJson(json, 0, out telegram))
                        this._telegram = telegram;
                    break;
            }
        }
        // Content is required: an object without a parsable telegram throws BosMonFormatException
        // instead of producing an event without content.
        if (this._telegram == null)
            throw new BosMonFormatException();
    }

    public ILocation Location
    {
        get
        {
            return _location;
        }
    }

    /// <summary>
    /// Used by the implementer of this interface to assign a location
    /// to the mobile event.
    /// </summary>
    /// <param name="location">Location to set to the mobile event.</param>
    public void SetLocation(ILocation location)
    {
        this._location = location;
    }

    public int Id
    {
        get
        {
            return this._id;
        }
    }

    public string Speech
    {
        get
        {
            return this._speech;
        }
    }

    public IVariablesCollection Variables
    {
        get
        {
            return this._variables;
        }
    }

    public IBosMonSerializable Content
    {
        get
        {
            return this._telegram;
        }
    }

    public string Ringtone
    {
        get
        {
            return this._ringtone;
        }
    }

    public string Description
    {
        get
        {
            return this._description;
        }
    }

    public int Flags
    {
        get
        {
            return this._flags;
        }
    }

    public string Response
    {
        get
        {
            return this._response;
        }
    }

    public void GetSerializedData(IBosMonSerializationWriter writer, IBosMonSerializationAdditionalInfo state)
    {
        // A numeric state selects the short code keys instead of the named ones, both for the
        // event's own name and for each field.
        bool numberic = state != null && state.Numeric;
        writer.Begin();
        // Id and flags are written only when non-zero, and each string only when it is neither
        // null nor empty, so the output holds just the fields that carry a value.
        if (this.Id != 0)
        {
            writer.Write(numberic ? Resources.Resources.strStoredEventIdCode : Resources.Resources.strStoredEventId, this.Id.ToString(CultureInfo.InvariantCulture));
        }
        if (!string.IsNullOrEmpty(this.Response))
        {
            writer.Write(numberic ? Resources.Resources.strStoredEventResponseCode : Resources.Resources.strStoredEventResponse, this.Response);
        }
        if (this.Flags != 0)
        {
            writer.Write(numberic ? Resources.Resources.strStoredEventFlagsCode : Resources.Resources.strStoredEventFlags, this.Flags);
        }
        if (!string.IsNullOrEmpty(this.Ringtone))
        {
            writer.Write(numberic ? Resources.Resources.strStoredEventRingtoneCode : Resources.Resources.strStoredEventRingtone, this.Ringtone);
        }
        if (!string.IsNullOrEmpty(this.Speech))
        {
            writer.Write(numberic ? Resources.Resources.strStoredEventSpeechCode : Resources.Resources.strStoredEventSpeech, this.Speech);
        }
        if (!string.IsNullOrEmpty(this.Description))
        {
            writer.Write(numberic ? Resources.Resources.strStoredEventDescriptionCode : Resources.Resources.strStoredEventDescription, this.Description);
        }
        // The location must also implement IBosMonSerializable, since it is cast to that
        // interface; it is written under its own object name.
        if (this.Location != null)
        {
            writer.Write(((IBosMonSerializable)this.Location).GetSerializedObjectName(state), (IBosMonSerializable)this.Location, state);
        }
        // The content telegram is written last and unconditionally, nested under its own object
        // name, before End closes the object opened by Begin.
        writer.Write(this.Content.GetSerializedObjectName(state), this.Content, state);
        writer.End();
    }

    public string GetSerializedObjectName(IBosMonSerializationAdditionalInfo info)
    {
        return (info != null && info.Numeric) ? Resources.Resources.strStoredEventCode : Resources.Resources.strStoredEvent;
    }
}
