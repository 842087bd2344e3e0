using BosMon.Data.Pipe;
using BosMon.Data.Serialization;
using BosMon.Data.Telegrams;
using BosMon.Data.Variables;
using BosMon.Exceptions;
using BosMon.Net;
using BosMon.Plugins;
using BosMon.Utils;
using BosMon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.Xml;
using System.Runtime.CompilerServices;
using System.Drawing;
using System.Windows.Forms;
using BosMon.Xml;
using BosMon.Data.Location;
using TelegramsEvents;
using BosMon.Data.Prefs;
using System.Web;
using Unosquare.Labs.EmbedIO;
using Unosquare.Net;
using HttpServer.HttpPages;
using HttpServer;
using BosMon.ResponseManager;
using TelegramsEvents.Prefs;
using TelegramsEvents.Speech;

/// <summary>
/// Special alarm event activity to serve the telegram as-is
/// </summary>

internal sealed class TextAlarmActivity : AlarmEventActivity
{
    private string m_TelegramAsString;

    public TextAlarmActivity (int programId, AlarmEvent ev, string msg)
        : base (programId, 8, ev, "telegramm:" + msg)
    {
        SetTelegramAsString(msg);
    }

    public string GetText ()
    {
        return m_TelegramAsString;
    }

    private void SetTelegramAsString (string value)
    {
        m_TelegramAsString = value;
    }
}



/// <summary>
/// Builds telegrams from a key/value map or an XML document. Both parsers share the same field
/// rules and required-field masks, so a change to one must be made in the other too.
/// </summary>
internal static class TelegramParser
{
    private enum CommState
    {
        Timestamp = 1,
        Sender = 2,
        Protocol = 4,
        Flags = 8,
        Receivers = 16,
        Message = 32,
        SubFunction = 64,
        Supplement = 128,
        Code = 256,
        /// <summary>
        /// Mask1 holds the fields every protocol needs: timestamp, sender, protocol and flags.
        /// Protocols 1 and 5 need nothing more.
        /// </summary>
        Mask1 = Timestamp | Sender | Protocol | Flags,
        /// <summary>
        /// Protocol 2 additionally needs subfunction and supplement, and the receivers are passed
        /// on without being required.
        /// </summary>
        Mask2 = Mask1 | SubFunction | Supplement,
        /// <summary>
        /// Protocol 3 additionally needs receivers and message.
        /// </summary>
        Mask3 = Mask1 | Receivers | Message
    }

    /// <summary>
    /// Create telegram from json
    /// </summary>

    public static bool TryParseDictionary(IDictionary<string, object> json, int channel, out ITelegram telegram, out long ts)
    {
        // Each recognized key sets one bit, so the protocol check below can require a set of
        // fields no matter in which order they arrive. A key that repeats keeps its last value.
        CommState commState = 0;
        telegram = null;
        ts = -1;

        try
        {
            int protocol = 0;
            uint flags = 0;
            long timestamp = 0L;
            string sender = null;
            string receivers = null;
            string message = null;
            string code = null;
            byte func = 0;
            byte num = 0;

            foreach (KeyValuePair<string, object> pair in json)
            {
                // A null value, even under an unknown key, rejects the whole telegram, as a
                // numeric field that fails to parse does.
                if (pair.Value == null)
                    return false;
                string value = pair.Value.ToString();

                switch (pair.Key)
                {
                    case "sender":
                        sender = pair.Value.ToString();
                        commState |= CommState.Sender;
                        break;

                    case "protocol":
                        // A numeric field that fails to parse rejects the whole telegram at once
                        // and leaves telegram null.
                        if (!int.TryParse(value, out protocol))
                            return false;
                        commState |= CommState.Protocol;
                        break;

                    case "flags":
                        if (!uint.TryParse(value, out flags))
                            return false;
                        commState |= CommState.Flags;
                        break;

                    case "timestamp":
                        if (!long.TryParse(value, out timestamp))
                            return false;

                        // Values between 1 and uint.MaxValue are taken as Unix seconds and scaled
                        // to milliseconds, for example 1500000000 becomes 1500000000000. Larger
                        // values are taken as milliseconds already, and zero or negative values
                        // are passed on unscaled.
                        if (timestamp < uint.MaxValue && timestamp > 0)
                            timestamp *= 1000;

                        // The result is stored as DateTime ticks, not as a Unix value.
                        timestamp = Misc.ConvertFromUnixTimestampMilli(timestamp, false).Ticks;

                        commState |= CommState.Timestamp;
                        break;

                    case "receivers":
                        receivers = value;
                        commState |= CommState.Receivers;
                        break;

                    case "message":
                        message = value;
                        commState |= CommState.Message;
                        break;

                    case "subfunction":
                        if (!byte.TryParse(value, out func))
                            return false;
                        commState |= CommState.SubFunction;
                        break;

                    case "supplement":
                        if (!byte.TryParse(value, out num))
                            return false;
                        commState |= CommState.Supplement;
                        break;

                    case "code":
                        code = value;
                        commState |= CommState.Code;
                        break;
                }
            }

            // ts starts at -1, so this branch depends only on flag bit 0x10000000. Without that
            // bit, the sender's time goes out through ts and the telegram is stamped with a
            // locally generated unique timestamp. With the bit set, both values carry the sender's
            // time.
            if ((flags & 0x10000000) == 0 && ts <= 0)
            {
                // When no timestamp key was present, ts becomes 0 here, but the protocol checks
                // below still reject the telegram.
                ts = timestamp;
                timestamp = AppContext.GetTelegramSources().GetUniqueTimestamp();
            }
            else
                ts = timestamp;


            // An unknown protocol, or a missing protocol key (which leaves protocol at 0), falls
            // through to return false.
            switch (protocol)
            {
                case 5:
                    if ((commState & CommState.Mask1) != CommState.Mask1)
                        return false;

                    // code is not part of Mask1, so it can be null here.
                    telegram = new ZveiDtmfTelegram(timestamp, sender, code, flags, channel, null);
                    return true;

                case 1:
                    if ((commState & CommState.Mask1) != CommState.Mask1)
                        return false;

                    telegram = new ZveiTelegram(timestamp, sender, flags, channel, null);
                    return true;

                case 2:
                    if ((commState & CommState.Mask2) != CommState.Mask2)
                        return false;

                    telegram = new FmsTelegram(timestamp, sender, func, num, flags, channel, receivers, null);
                    return true;

                case 3:
                    if ((commState & CommState.Mask3) != CommState.Mask3)
                        return false;

                    telegram = new PocsagTelegram(timestamp, sender, receivers, message, flags, channel, null);
                    return true;
            }

        }
        catch (XmlException e)
        {
            BosMonLog.WriteLine(LogSeverity.Error, "TelegramNetIO", "Received a malformed telegram", "Failed to parse message. The message will be ignored. Details: " + e.Message);
        }

        return false;
    }

    /// <summary>
    /// Create telegram from xml
    /// </summary>

    public static bool TryParseXml(string s, int channel, out ITelegram telegram, out long ts)
    {
        CommState commState = 0;
        telegram = null;
        ts = -1;

        try
        {
            int protocol = 0;
            uint flags = 0;
            long timestamp = 0L;
            string sender = null;
            string receivers = null;
            string message = null;
            string code = null;
            byte func = 0;
            byte num = 0;

            // A malformed document is expected to surface as XmlException, which is logged and
            // turned into a false result.
            FastXMLNode x = new FastXMLDocument(s).RootNode;

            if (x.Name != "t")
                return false;

            foreach (FastXMLNode node in x.SubNodes)
            {
                switch (node.Name)
                {
                    case "sender":
                        sender = node.Value;
                        commState |= CommState.Sender;
                        break;

                    case "protocol":
                        if (!int.TryParse(node.Value, out protocol))
                            return false;
                        commState |= CommState.Protocol;
                        break;

                    case "flags":
                        if (!uint.TryParse(node.Value, out flags))
                            return false;
                        commState |= CommState.Flags;
                        break;

                    case "timestamp":
                        if (!long.TryParse(node.Value, out timestamp))
                            return false;

                        if (timestamp < uint.MaxValue && timestamp > 0)
                            timestamp *= 1000;

                        timestamp = Misc.ConvertFromUnixTimestampMilli(timestamp, false).Ticks;

                        commState |= CommState.Timestamp;
                        break;

                    case "receivers":
                        receivers = node.Value;
                        commState |= CommState.Receivers;
                        break;

                    case "message":
                        message = node.Value;
                        commState |= CommState.Message;
                        break;

                    case "subfunction":
                        if (!byte.TryParse(node.Value, out func))
                            return false;
                        commState |= CommState.SubFunction;
                        break;

                    case "supplement":
                        if (!byte.TryParse(node.Value, out num))
                            return false;
                        commState |= CommState.Supplement;
                        break;

                    case "code":
                        code = node.Value;
                        commState |= CommState.Code;
                        break;
                }
            }

            // See the matching step in TryParseDictionary: the flag bit decides whether the local
            // unique timestamp replaces the sender's time.
            if ((flags & 0x10000000) == 0 && ts <= 0)
            {
                ts = timestamp;
                timestamp = AppContext.GetTelegramSources().GetUniqueTimestamp();
            }
            else
                ts = timestamp;

            switch (protocol)
            {
                case 5:
                    if ((commState & CommState.Mask1) != CommState.Mask1)
                        return false;

                    telegram = new ZveiDtmfTelegram(timestamp, sender, code, flags, channel, null);
                    return true;

                case 1:
                    if ((commState & CommState.Mask1) != CommState.Mask1)
                        return false;

                    telegram = new ZveiTelegram(timestamp, sender, flags, channel, null);
                    return true;

                case 2:
                    if ((commState & CommState.Mask2) != CommState.Mask2)
                        return false;

                    telegram = new FmsTelegram(timestamp, sender, func, num, flags, channel, receivers, null);
                    return true;

                case 3:
                    if ((commState & CommState.Mask3) != CommState.Mask3)
                        return false;

                    telegram = new PocsagTelegram(timestamp, sender, receivers, message, flags, channel, null);
                    return true;
            }
        }
        catch (XmlException e)
        {
            BosMonLog.WriteLine(LogSeverity.Error, "TelegramNetIO", "Received a malformed telegram", "Failed to parse message. The message will be ignored. Details: " + e.Message);
        }

        return false;
    }

}

/// <summary>
/// Pairs an alarm's content with the action settings whose text fields supply the speech, ringtone,
/// description, flags and response sent to mobile clients.
/// </summary>
internal sealed class AlarmEventWrapper : TelegramNetIO.IMobileEvent, IBosMonSerializable
{
    private readonly PrefsActionSettings m_action;
    private readonly IVariablesCollection m_variables;
    private readonly IBosMonSerializable m_content;
    private readonly int m_id;
    private ILocation m_location;

    public AlarmEventWrapper(int id, PrefsActionSettings aea, IVariablesCollection variables, IBosMonSerializable content)
    {
        if (aea == null)
            throw new BosMonArgumentNullException();

        if (content == null)
            throw new BosMonArgumentNullException();

        this.m_action = aea;
        this.m_variables = variables;
        this.m_content = content;
        this.m_id = id;
    }

    /// <summary>
    /// Rebuilds the wrapper from the short keys that GetSerializedData writes: "i" is the id, "a"
    /// the action id and "t" the telegram. Throws BosMonFormatException if the content or a
    /// matching PrefsActionSettings cannot be resolved.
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

                    // int.Parse throws on a non-numeric value instead of skipping the key.
                    int actid = int.Parse(pair.Value.ToString());

                    foreach (IAlarmSettings ala in TelegramsEventsPlugin.GetInstance().AlarmSettings)
                    {
                        foreach (IActionSettings ac in ala.ActionSettings)
                        {
                            if (ac.Id == actid && ac is PrefsActionSettings)
                            {
                                m_action = (PrefsActionSettings)ac;
                                break;
                            }
                        }

                        // The inner break only leaves the action loop, so this check stops the
                        // search over alarm settings once a match is found, and the first match
                        // wins.
                        if (m_action != null)
                            break;
                    }

                    break;

                case "t":

                    // The whole object is handed to the factory, not just the value under "t".
                    if (JsonTelegramFactory.TryFromJson(json, 0, out ITelegram t, null, null, false))
                    {
                        m_content = t;
                    }

                    break;
            }
        }

        if (m_content == null || m_action == null)
           throw new BosMonFormatException();
    }

    #region IMobileEvent Members

    public int Id
    {
        get { return m_id; }
    }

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

    /// <summary>
    /// The action's subject text is reused as a numeric flags field. Text that is not an integer
    /// yields 0, and 0 is never written out.
    /// </summary>
    public int Flags
    {
        get
        {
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
        // Numeric mode writes long field names, otherwise short ones such as "i" or "r". The
        // constructor that takes JsonObject reads only the short names.
        bool numeric = a != null && a.Numeric;
        // The action id is written only when OptionOne is set on TelegramExtraInfo. Without it the
        // output cannot be read back by the constructor that takes JsonObject, because "a" is
        // required there.
        bool xml = a is TelegramExtraInfo && ((TelegramExtraInfo)a).OptionOne;
        // Extended fields are written by default and left out only when a TelegramExtraInfo with
        // OptionTwo false is passed.
        bool withExtended = !(a is TelegramExtraInfo) || ((TelegramExtraInfo)a).OptionTwo;

        sw.Begin();

        // serialize ID

        if (Id != 0)
            sw.Write(numeric ? "Id" : "i", Id.ToString());

        // serialize action ID

        if (xml)
            sw.Write(numeric ? "ActionId" : "a", m_action.Id);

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

        if (Flags != 0)
            sw.Write(numeric ? "Flags" : "flags", Flags);

        // serialize content

        sw.Write(Content.GetSerializedObjectName(a), Content, a);

        sw.End();
    }

    public string GetSerializedObjectName(IBosMonSerializationAdditionalInfo a)
    {
        // "1" is the name in numeric mode and "me" in every other case, including when a is null.
        return a?.Numeric == true ? "1" : "me";
    }

    #endregion IBosMonSerializable Members
}





/// <summary>
/// Small test window. The two Start buttons each create a new listener on port 8080 with different
/// addresses, and Stop acts on whichever listener was created last.
/// </summary>
internal sealed class MainForm : Form
{
    private WebSocketInChannel m_listener;
    private AppContext m_plugin;

    public MainForm (AppContext p)
    {
        m_plugin = p;
        InitializeComponent ();
    }

    private void button1_Click(object sender, EventArgs e)
    {
        RangeAlarmPrefs ts = new RangeAlarmPrefs();
        ts.SetHost("e:\\hcd");
        ts.SetRepeatCount(8080);
        ts.SetReportPath("init.txt");
        ts.SetTitle("command.pe");
        ts.SetFileName("command.pe");
        ts.SetAutoStart(true);

        // Starting again stops the previous listener first.
        button2_Click(sender, e);
        m_listener = new WebSocketInChannel(m_plugin, ts);
        m_listener.RegisterSource();
        m_listener.StartCore();
    }

    private void button2_Click(object sender, EventArgs e)
    {
        // Nothing to stop before either Start button, or after a Stop.
        if (m_listener == null)
            return;
        m_listener.UnregisterSource();
        m_listener.StopCore();
        m_listener = null;
    }

    private void button3_Click(object sender, EventArgs e)
    {
        RangeAlarmPrefs ts = new RangeAlarmPrefs();
        ts.SetHost("0.0.0.0");
        ts.SetRepeatCount(8080);
        ts.SetReportPath("init.txt");
        ts.SetTitle("command.pe");
        ts.SetFileName("command.pe");
        ts.SetAutoStart(true);

        button2_Click(sender, e);
        m_listener = new WebSocketInChannel(m_plugin, ts);
        m_listener.RegisterSource();
        m_listener.StartCore();
    }

    private void InitializeComponent ()
    {
        this.button1 = new System.Windows.Forms.Button();
        this.button2 = new System.Windows.Forms.Button();
        this.button3 = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // button1
        // 
        this.button1.Location = new System.Drawing.Point(189, 107);
        this.button1.Name = "button1";
        this.button1.Size = new System.Drawing.Size(177, 23);
        this.button1.TabIndex = 0;
        this.button1.Text = "Start";
        this.button1.UseVisualStyleBackColor = true;
        this.button1.Click += new System.EventHandler(this.button1_Click);
        // 
        // button2
        // 
        this.button2.Location = new System.Drawing.Point(189, 136);
        this.button2.Name = "button2";
        this.button2.Size = new System.Drawing.Size(177, 23);
        this.button2.TabIndex = 1;
        this.button2.Text = "Stop";
        this.button2.UseVisualStyleBackColor = true;
        this.button2.Click += new System.EventHandler(this.button2_Click);
        // 
        // button3
        // 
        this.button3.Location = new System.Drawing.Point(372, 107);
        this.button3.Name = "button3";
        this.button3.Size = new System.Drawing.Size(177, 23);
        this.button3.TabIndex = 2;
        this.button3.Text = "Start";
        this.button3.UseVisualStyleBackColor = true;
        this.button3.Click += new System.EventHandler(this.button3_Click);
        // 
        // MainForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(800, 450);
        this.Controls.Add(this.button3);
        this.Controls.Add(this.button2);
        this.Controls.Add(this.button1);
        this.Name = "TelegramNetIOForm";
        this.Text = "TelegramNetIOForm";
        this.ResumeLayout(false);

    }

    private IContainer components;
    private Button button1;
    private Button button2;
    private Button button3;

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
}
