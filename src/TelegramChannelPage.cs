/*
 * Receives telegrams over HTTP and WebSocket and raises TelegramReceived once for each telegram it
 * builds. WebSocket messages are read as JSON. GET requests are read from query-string arguments
 * by QueryTelegramBuilder. POST bodies are routed by media type to XML, JSON or form parsing,
 * where form parsing uses FormTelegramBuilder. Both builders inherit from TelegramRequestParser,
 * which stores the parsed values, validates the type argument and creates the concrete telegram;
 * each builder fills those values and then creates the telegram inside its own constructor. Every
 * telegram gets the channel's unique id as its track, and malformed input ends in
 * BadRequestException without raising any event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using HttpServer;
using HttpPages.Channels;
using Unosquare.Net;
using HttpPages.Handlers;
using BosMon.Data.Telegrams;
using BosMon.Exceptions;
using HttpServer.Exceptions;
using BosMon.Data.Serialization;
using TelegramNetIO;
using Resources = TelegramNetIO.Resources.Resources;

internal sealed class TelegramChannelPage : HttpWsInChannelPage
{
    private readonly TelegramInputProvider inputProvider;

    private ConfigTemplate channel;

    /// <summary>
    /// This is a public delegate field, not an event, and every call site uses a null-conditional
    /// invoke, so telegrams are built but go nowhere when no handler is attached.
    /// </summary>
    public EventHandler<TelegramReceivedEventArgs> TelegramReceived;

    public TelegramChannelPage(AppContext appContext, ConfigTemplate channel, string path, IBosMonSerializationWriterFactory serializationWriterFactory, TelegramInputProvider inputProvider)
        : base(path, serializationWriterFactory)
    {
        // Both the channel and the input provider are required; the channel is stored before the
        // provider is checked, but a null provider still fails construction with the same
        // exception type.
        if (channel == null)
        {
            throw new BosMonArgumentNullException();
        }

        SetChannel(channel);

        if (inputProvider == null)
        {
            throw new BosMonArgumentNullException();
        }

        this.inputProvider = inputProvider;
    }

    public TelegramChannelPage(AppContext appContext, ConfigTemplate channel, string[] path, IBosMonSerializationWriterFactory serializationWriterFactory, TelegramInputProvider inputProvider)
        : base(path, serializationWriterFactory)
    {
        if (channel == null)
        {
            throw new BosMonArgumentNullException();
        }

        SetChannel(channel);

        if (inputProvider == null)
        {
            throw new BosMonArgumentNullException();
        }

        this.inputProvider = inputProvider;
    }

    public ConfigTemplate GetChannel() => this.channel;

    protected void SetChannel(ConfigTemplate value) => this.channel = value;

    /// <summary>
    /// A message that is not a recognised JSON telegram throws BadRequestException and raises no
    /// event.
    /// </summary>
    protected override async Task HandleWsMessageAsync(IBosMonHttpListenerContext context, IWsChannelContext channelContext, MessageEventArgs e, CancellationToken ct)
    {
        // The channel's unique id becomes the telegram's track, and showUnknowns is passed as
        // true.
        if (!JsonTelegramFactory.TryFromJson(e.Data, GetChannel().GetUniqueId(), out ITelegram telegram, showUnknowns: true))
        {
            throw new BadRequestException(Resources.HttpBadRequestWebSocketNotJsonCanceling);
        }

        // Only one telegram is raised per WebSocket message, while the POST JSON path below can
        // yield several. Handlers run synchronously before this method completes.
        TelegramReceived?.Invoke(this, new TelegramReceivedEventArgs(telegram));
    }

    protected override async Task HandleHttpGetRequestAsync(IBosMonHttpListenerContext context, IHttpChannelContext channelContext, CancellationToken ct)
    {
        // The builder does all parsing and validation in its constructor, so a missing or invalid
        // argument throws BadRequestException before the event line runs.
        QueryTelegramBuilder argumentsParser = new QueryTelegramBuilder(context, GetChannel().GetUniqueId());
        this.TelegramReceived?.Invoke(this, new TelegramReceivedEventArgs(argumentsParser.GetTelegram()));
    }

    protected override async Task HandleHttpPostRequestAsync(IBosMonHttpListenerContext context, IHttpChannelContext channelContext, CancellationToken ct)
    {
        // MediaType is compared with ==, an exact, case-sensitive ordinal string match against the
        // resource values.
        if (context.RequestContentType.MediaType == Resources.HttpConstMimeXml || context.RequestContentType.MediaType == Resources.HttpConstMimeTextXml)
        {
            string data = context.RequestBody();
            IEnumerable<ITelegram> telegrams;

            // The catch also captures the BadRequestException thrown inside the try, so a parser
            // exception and a false result both end in the same bad-request message.
            try
            {
                if (!XmlTelegramFactory.TryFromXml(data, GetChannel().GetUniqueId(), out telegrams, showUnknowns: true))
                {
                    throw new BadRequestException(Resources.HttpBadRequestBodyXmlFormatUnrecognized);
                }
            }
            catch (Exception)
            {
                throw new BadRequestException(Resources.HttpBadRequestBodyXmlFormatUnrecognized);
            }

            // Telegrams are raised one at a time in enumeration order; if a handler throws, the
            // exception ends the loop and the remaining telegrams are not raised.
            foreach (ITelegram telegram in telegrams)
            {
                TelegramReceived?.Invoke(this, new TelegramReceivedEventArgs(telegram));
            }
        }
        else if (context.RequestContentType.MediaType == Resources.HttpConstMimeJson)
        {
            string data = context.RequestBody();
            IEnumerable<ITelegram> telegrams;

            try
            {
                // This uses the overload that yields a sequence, so a single JSON body can produce
                // several telegrams.
                if (!JsonTelegramFactory.TryFromJson(data, GetChannel().GetUniqueId(), out telegrams, showUnknowns: true))
                {
                    throw new BadRequestException(Resources.HttpBadRequestBodyXmlFormatUnrecognized);
                }
            }
            catch (Exception)
            {
                throw new BadRequestException(Resources.HttpBadRequestBodyXmlFormatUnrecognized);
            }

            foreach (ITelegram telegram in telegrams)
            {
                TelegramReceived?.Invoke(this, new TelegramReceivedEventArgs(telegram));
            }
        }
        else if (context.RequestContentType.MediaType == Resources.HttpConstMimeUrlFormEncoded)
        {
            // The constructor already throws on invalid form input, and the event is raised only
            // when a telegram was stored; GetTelegram returns the same stored instance on both
            // calls.
            FormTelegramBuilder argumentsParser = new FormTelegramBuilder(context, GetChannel().GetUniqueId());
            if (!(argumentsParser.GetTelegram() is null))
            {
                this.TelegramReceived?.Invoke(this, new TelegramReceivedEventArgs(argumentsParser.GetTelegram()));
            }
        }
        else
        {
            // Any media type other than the XML, JSON and form types above is rejected without
            // reading the body.
            throw new BadRequestException(Resources.HttpBadRequestBodyXmlFormatUnrecognized);
        }
    }

    #region Classes

    /// <summary>
    /// Shared base for the two builders. A derived builder fills the fields through the protected
    /// setters, then CreateTelegram reads them. A field that is never set keeps its default, which
    /// is null for the strings and 0 for the numbers and flags.
    /// </summary>
    private class TelegramRequestParser : ArgumentsParser
    {
        /// <summary>
        /// These are the only numeric type codes ParseTelegramType accepts; 4 is not among them, so
        /// "4" is rejected.
        /// </summary>
        protected const int TypZvei = 1;

        protected const int TypFms = 2;

        protected const int TypPocsag = 3;

        protected const int TypZveiDtmf = 5;

        /// <summary>
        /// This bit is OR-ed into the flags when an FMS request carries a non-empty message, so
        /// flags 1 become 1 | 2 = 3.
        /// </summary>
        protected const uint SpeedChangeFlag = 2u;

        private string address;

        private int telegramType;

        private uint flags;

        private string dtmfCode;

        private byte fmsStatus;

        private byte fmsDirection;

        private string capcode;

        private string message;

        public string GetAddress() => this.address;

        protected void SetAddress(string value) => this.address = value;

        public int GetTelegramType() => this.telegramType;

        protected void SetTelegramType(int value) => this.telegramType = value;

        public uint GetFlags() => this.flags;

        protected void SetFlags(uint value) => this.flags = value;

        public string GetDtmfCode() => this.dtmfCode;

        protected void SetDtmfCode(string value) => this.dtmfCode = value;

        public byte GetFmsStatus() => this.fmsStatus;

        protected void SetFmsStatus(byte value) => this.fmsStatus = value;

        public byte GetFmsDirection() => this.fmsDirection;

        protected void SetFmsDirection(byte value) => this.fmsDirection = value;

        public string GetCapcode() => this.capcode;

        protected void SetCapcode(string value) => this.capcode = value;

        public string GetMessage() => this.message;

        protected void SetMessage(string value) => this.message = value;

        /// <summary>
        /// A null argument throws straight away. A value that parses as an integer must be one of
        /// the four codes, so "5" returns 5 and "7" throws. Only non-numeric text reaches the name
        /// comparison, so a number is never matched as a name.
        /// </summary>
        protected static int ParseTelegramType(string s)
        {
            if (s == null)
            {
                throw new BadRequestException(Resources.HttpBadRequestArgumentTypNotFound);
            }

            if (int.TryParse(s, out int result))
            {

                switch (result)
                {
                    case TypZvei:
                    case TypZveiDtmf:
                    case TypFms:
                    case TypPocsag:
                        return result;
                    default:
                        throw new BadRequestException(Resources.HttpBadRequestArgumentTypNotFound);
                }
            }
            else
            {
                // ToLower uses the current culture, and the result is compared exactly with each
                // resource value in turn; the first match decides the code.
                string s_lower = s.ToLower();

                if (s_lower == Resources.HttpConstCommandQsArgTypValueZveiType1)
                {
                    return TypZvei;
                }
                else if (s_lower == Resources.HttpConstCommandQsArgTypValueZveiType2)
                {
                    return TypZveiDtmf;
                }
                else if (s_lower == Resources.HttpConstCommandQsArgTypValueFmsType)
                {
                    return TypFms;
                }
                else if (s_lower == Resources.HttpConstCommandQsArgTypValuePocsagType)
                {
                    return TypPocsag;
                }
                else
                {
                    throw new BadRequestException(Resources.HttpBadRequestArgumentTypNotFound);
                }
            }
        }

        /// <summary>
        /// Null, empty, negative, non-numeric or out-of-range text makes uint.TryParse fail, so the
        /// flags argument is effectively required wherever this is called.
        /// </summary>
        protected static uint ParseFlags(string s)
        {
            if (uint.TryParse(s, out uint returnValue))
            {
                return returnValue;
            }
            else
            {
                throw new BadRequestException(Resources.HttpBadRequestArgumentCallerIDNotNumeric);
            }
        }

        /// <summary>
        /// Accepts only 0 to 255; "256", "-1" or null throw. ParseFmsDirection below applies the
        /// same range with its own error message.
        /// </summary>
        protected static byte ParseFmsStatus(string s)
        {
            if (byte.TryParse(s, out byte returnValue))
            {
                return returnValue;
            }

            throw new BadRequestException(Resources.HttpBadRequestArgumentFmsStatusNotNumeric);
        }

        protected static byte ParseFmsDirection(string s)
        {
            if (byte.TryParse(s, out byte returnValue))
            {
                return returnValue;
            }

            throw new BadRequestException(Resources.HttpBadRequestArgumentFmsDirectionNotNumeric);
        }

        /// <summary>
        /// Each telegram gets a fresh timestamp from AppContext.GetTelegramSources, and the track
        /// is passed through unchanged. FMS and POCSAG telegrams take the stored message, while the
        /// two ZVEI kinds do not.
        /// </summary>
        protected ITelegram CreateTelegram(int track)
        {
            switch (GetTelegramType())
            {
                case TypZvei:
                    return new ZveiTelegram(AppContext.GetTelegramSources().GetUniqueTimestamp(), GetAddress(), GetFlags(), track);
                case TypZveiDtmf:
                    return new ZveiDtmfTelegram(AppContext.GetTelegramSources().GetUniqueTimestamp(), GetAddress(), GetDtmfCode(), GetFlags(), track);
                case TypFms:
                    return new FmsTelegram(AppContext.GetTelegramSources().GetUniqueTimestamp(), GetAddress(), GetFmsStatus(), GetFmsDirection(), GetFlags(), track, GetMessage());
                case TypPocsag:
                    return new PocsagTelegram(AppContext.GetTelegramSources().GetUniqueTimestamp(), GetAddress(), GetMessage(), GetCapcode(), GetFlags(), track);
                // The builders always call ParseTelegramType before this method, so only a type
                // that was never set, such as the default 0, would land here.
                default:
                    throw new BosMonInternalException(Resources.HttpBadRequestBosMonNotCompatVersion);
            }
        }
    }

    /// <summary>
    /// Builds a telegram from form-encoded body fields. Unlike the query builder, it never reads
    /// the caller-ID argument, so flags start at 0 and can only gain SpeedChangeFlag.
    /// </summary>
    private sealed class FormTelegramBuilder : TelegramRequestParser
    {
        private ITelegram telegram;

        public FormTelegramBuilder(IBosMonHttpListenerContext context, int track)
        {
            // This calls the method declared with new in this class, not the base ArgumentsParser
            // member it hides, because the call binds to this class's version.
            CheckIfGenericArgIsPresentAndSet(context);
            SetTelegram(CreateTelegram(track));
        }

        public ITelegram GetTelegram() => this.telegram;

        protected void SetTelegram(ITelegram value) => this.telegram = value;

        protected new void CheckIfGenericArgIsPresentAndSet(IBosMonHttpListenerContext context)
        {
            // A target missing from the form yields null and is rejected before anything else is
            // read, so a request without a target never has its type checked.
            var target = context.RequestFormDataValue(Resources.HttpConstCommandQsArgTarget);

            if (target is null)
            {
                throw new BadRequestException(Resources.HttpBadRequestArgumentTargetInvalid);
            }

            SetAddress(target);

            // The type is parsed after the address is stored because the address check in the
            // switch below depends on the type.
            SetTelegramType(ParseTelegramType(context.RequestFormDataValue(Resources.HttpConstCommandQsArgTyp)));

            switch (GetTelegramType())
            {
                case TypZvei:
                    if (!ZveiTelegram.IsAddressValid(GetAddress()))
                    {
                        throw new BadRequestException(Resources.HttpBadRequestArgumentTargetInvalid);
                    }
                    break;
                case TypZveiDtmf:
                    {
                        SetDtmfCode(context.RequestFormDataValue(Resources.HttpConstCommandQsArgFuncData));
                        if (!ZveiDtmfTelegram.IsAddressValid(GetAddress(), GetDtmfCode()))
                        {
                            throw new BadRequestException(Resources.HttpBadRequestArgumentTargetInvalid2);
                        }
                        break;
                    }
                case TypFms:
                    // Direction is parsed before status, so when both are invalid the direction
                    // error is the one reported; the address check runs only after both parse.
                    SetFmsDirection(ParseFmsDirection(context.RequestFormDataValue(Resources.HttpConstCommandQsArgFmsDstISI)));
                    SetFmsStatus(ParseFmsStatus(context.RequestFormDataValue(Resources.HttpConstCommandQsArgFmsSrcISI)));

                    if (!FmsTelegram.IsAddressValid(GetAddress(), GetFmsStatus(), GetFmsDirection()))
                    {
                        throw new BadRequestException(Resources.HttpBadRequestArgumentTargetInvalid);
                    }

                    SetMessage(context.RequestFormDataValue(Resources.HttpConstCommandQsArgMessage));

                    // Only a non-empty message sets the speed-change bit; with flags 0 this gives
                    // 0 | 2 = 2, and an absent or empty message leaves the flags unchanged.
                    if (!string.IsNullOrEmpty(GetMessage()))
                    {
                        SetFlags(GetFlags() | SpeedChangeFlag);
                    }
                    break;
                case TypPocsag:
                    {
                        SetCapcode(context.RequestFormDataValue(Resources.HttpConstCommandQsArgCapcode));

                        if (!PocsagTelegram.IsAddressValid(GetAddress(), GetCapcode()))
                        {
                            throw new BadRequestException(Resources.HttpBadRequestArgumentTargetInvalid);
                        }

                        // The message is optional for POCSAG and is stored as read, which may be
                        // null.
                        SetMessage(context.RequestFormDataValue(Resources.HttpConstCommandQsArgMessage));
                        break;
                    }
                default:
                    // ParseTelegramType only returns the four handled codes, so valid input never
                    // reaches this branch.
                    throw new BadRequestException(Resources.HttpInternalServerErrorWhileParsing);
            }
        }
    }

    private sealed class QueryTelegramBuilder : TelegramRequestParser
    {
        private ITelegram telegram;

        public QueryTelegramBuilder(IBosMonHttpListenerContext context, int track)
        {
            CheckIfGenericArgIsPresentAndSet(context);
            SetTelegram(CreateTelegram(track));
        }

        public ITelegram GetTelegram() => this.telegram;

        protected void SetTelegram(ITelegram value) => this.telegram = value;

        /// <summary>
        /// Does the same work as the form version but reads query-string arguments, and it also
        /// requires the caller-ID argument as the flags value.
        /// </summary>
        protected new void CheckIfGenericArgIsPresentAndSet(IBosMonHttpListenerContext context)
        {
            var target = context.Request.QueryString[Resources.HttpConstCommandQsArgTarget];

            if (target is null)
            {
                throw new BadRequestException(Resources.HttpBadRequestArgumentTargetInvalid);
            }

            SetAddress(target);

            SetTelegramType(ParseTelegramType(context.Request.QueryString[Resources.HttpConstCommandQsArgTyp]));

            // The flags are parsed before the type-specific checks, so a missing or non-numeric
            // caller ID is rejected even for a valid target and type.
            SetFlags(ParseFlags(context.Request.QueryString[Resources.HttpConstCommandQsArgCallerID]));
            
            switch (GetTelegramType())
            {
                case TypZvei:
                    if (!ZveiTelegram.IsAddressValid(GetAddress()))
                    {
                        throw new BadRequestException(Resources.HttpBadRequestArgumentTargetInvalid);
                    }
                    break;
                case TypZveiDtmf:
                    {
                        SetDtmfCode(context.Request.QueryString[Resources.HttpConstCommandQsArgFuncData]);
                        if (!ZveiDtmfTelegram.IsAddressValid(GetAddress(), GetDtmfCode()))
                        {
                            throw new BadRequestException(Resources.HttpBadRequestArgumentTargetInvalid2);
                        }
                        break;
                    }
                case TypFms:
                    SetFmsDirection(ParseFmsDirection(context.Request.QueryString[Resources.HttpConstCommandQsArgFmsDstISI]));
                    SetFmsStatus(ParseFmsStatus(context.Request.QueryString[Resources.HttpConstCommandQsArgFmsSrcISI]));

                    if (!FmsTelegram.IsAddressValid(GetAddress(), GetFmsStatus(), GetFmsDirection()))
                    {
                        throw new BadRequestException(Resources.HttpBadRequestArgumentTargetInvalid);
                    }

                    // The message is checked before it is stored, but the outcome matches the form
                    // builder: for example, caller ID 1 with a message gives flags 3, and without
                    // a message the flags stay 1.
                    if (!string.IsNullOrEmpty(context.Request.QueryString[Resources.HttpConstCommandQsArgMessage]))
                    {
                        SetFlags(GetFlags() | SpeedChangeFlag);
                    }

                    SetMessage(context.Request.QueryString[Resources.HttpConstCommandQsArgMessage]);
                    break;
                case TypPocsag:
                    {
                        SetCapcode(context.Request.QueryString[Resources.HttpConstCommandQsArgCapcode]);

                        if (!PocsagTelegram.IsAddressValid(GetAddress(), GetCapcode()))
                        {
                            throw new BadRequestException(Resources.HttpBadRequestArgumentTargetInvalid);
                        }

                        SetMessage(context.Request.QueryString[Resources.HttpConstCommandQsArgMessage]);
                        break;
                    }
                // Unlike the form builder, an unhandled type simply falls through here, but
                // ParseTelegramType has already limited the type to the four cases above.
                default:
                    break;
            }
        }
    }

    #endregion
}
