/*
 * Runs an alarm channel over WebSocket and HTTP: it pushes serialized telegrams to each connected
 * login that owns a matching text activity, and replays stored telegrams when a client connects.
 * BroadcastToChannels walks the open channel contexts. For each one it serializes with that
 * context's numeric-tag and extension arguments, queues the text and wakes the context. Incoming
 * WebSocket JSON goes through a deserialization factory, and an acknowledgement marks the caller's
 * own activity as acted upon. The alarm event processor is fetched from the host on first use and
 * kept in a field that every activity lookup shares.
 */
using BosMon;
using BosMon.BosMonClasses;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using HttpServer;
using HttpServer.Exceptions;
using BosMon.Data.Telegrams;
using BosMon.Data.Serialization;
using BosMon.Utils;
using BosMon.UserManagement;
using HttpPages.Channels;
using TelegramsEvents;
using Unosquare.Net;
using ResponseManager;

sealed class AlarmWsChannelPage : HttpWsChannelPage<GenericChannelArguments>
{
	/// <summary>
	/// A fresh writer is created from this factory for every serialization, and the factory's Name
	/// also decides the HTTP header, the footer and the extra WebSocket header text.
	/// </summary>
	readonly IBosMonSerializationWriterFactory _serializationWriterFactory;
	/// <summary>
	/// Source of the replay in GetFromCacheAsync; when it is null, a connecting client gets no
	/// stored telegrams.
	/// </summary>
	readonly IChannelSender _telegramStorage;
	readonly BosMonJsonDeserializationFactory _deserializationFactory;
	/// <summary>
	/// Null until GetAlarmProcessor first runs; if the host returns something that is not an
	/// IAlarmEventProcessor, it stays null and the lookup is repeated on the next call.
	/// </summary>
	IAlarmEventProcessor _alarmEventProcessor;

	/// <summary>
	/// The page at one path, writing with the given writers and replaying from the given storage;
	/// a WebSocket client acknowledges an activity with a JSON object named Common.ALARM_ACK_NAME.
	/// </summary>
	public AlarmWsChannelPage (string path, IBosMonSerializationWriterFactory serializationWriterFactory, IChannelSender telegramStorage)
		: base (path)
	{
		_serializationWriterFactory = serializationWriterFactory;
		_telegramStorage = telegramStorage;
		_deserializationFactory = new BosMonJsonDeserializationFactory ();
		// The factory is created fresh here, so the acknowledgement name is the only object name
		// this page registers for incoming JSON.
		_deserializationFactory.Register (Common.ALARM_ACK_NAME, json => new AlarmActivityRequest (json));
	}

	/// <summary>
	/// Returns the first TextAlarmActivity whose text equals the login, ignoring case; for example,
	/// login "mayer" matches text "MAYER". An empty login also matches a text equal to one fixed
	/// table string. Non-text activities are skipped, and a null list or login gives null.
	/// </summary>
	protected TextAlarmActivity FindActivityByLogin (string login, IEnumerable<AlarmEventActivity> alarmActivities)
	{
		if (alarmActivities == null || login == null)
			return null;

		TextAlarmActivity alarmActivity = null;

		foreach (var activity in alarmActivities) {
			if ((alarmActivity = activity as TextAlarmActivity) != null) {
				if (alarmActivity.GetText ().Equals (login, StringComparison.OrdinalIgnoreCase))
					return alarmActivity;
				else if (login.Length == 0 && alarmActivity.GetText ().Equals (StringTable.ie (-1719603036), StringComparison.OrdinalIgnoreCase))
					return alarmActivity;
			}
		}
		return null;
	}

	protected IAlarmEventProcessor GetAlarmProcessor ()
	{
		if (_alarmEventProcessor == null)
			_alarmEventProcessor = Host.GetEventProcessor (StringTable.ie (-1719610442)) as IAlarmEventProcessor;
		return _alarmEventProcessor;
	}

	/// <summary>
	/// Ignores the processor's found flag and returns whatever it writes to the out value;
	/// TryFindAlarmActivity keeps the flag for callers that need it.
	/// </summary>
	protected TextAlarmActivity GetAlarmActivity (int alarm)
	{
		TextAlarmActivity alarmActivity;
		GetAlarmProcessor ().TryGetAlarmActivity<TextAlarmActivity> (alarm, out alarmActivity);
		return alarmActivity;
	}

	protected bool TryFindAlarmActivity (int alarm, out TextAlarmActivity alarmActivity)
	{
		return GetAlarmProcessor ().TryGetAlarmActivity<TextAlarmActivity> (alarm, out alarmActivity);
	}

	/// <summary>
	/// With activities held only for logins A and B, only the contexts of A and B receive the
	/// telegram. A null list sends nothing.
	/// </summary>
	public void BroadcastToChannels (long id, IEnumerable<AlarmEventActivity> alarmActivities, IBosMonSerializable telegram)
	{
		if (alarmActivities == null)
			return;

		foreach (IHttpChannelContext ctx in ChannelContexts) {
			// The interface operands make this a reference comparison, so one telegram object is
			// never queued twice in a row to the same context.
			if (ctx.LastSent == telegram)
				continue;
			if (FindActivityByLogin (ctx.LoginName, alarmActivities) != null) {
				string serialized = Serialize (ctx, telegram);
				// A null serialization leaves LastSent unchanged, so a later broadcast of the same
				// telegram is tried again for this context.
				if (serialized == null)
					continue;
				ctx.TxQueue.Enqueue (serialized);
				// The item is queued and recorded before Wakeup, so the woken sender finds it in
				// the queue.
				ctx.LastSent = telegram;
				ctx.Wakeup ();
			}
		}
	}

	/// <summary>
	/// A user name with no account entry is rejected with ForbiddenException; returning normally
	/// admits the request.
	/// </summary>
	protected override void CheckRequest (IBosMonHttpListenerContext context, CancellationToken ct)
	{
		var accounts = Host.GetAccessManager ().Accounts;

		if (!accounts.TryGetValue<IAccountSettings> (context.Username, out IAccountSettings x))
			throw new ForbiddenException (StringTable.ie (-1719610468));
	}

	protected override string Serialize (IHttpChannelContext context, IBosMonSerializable obj)
	{
		// The same additional info drives both the object name and the body, so both follow the
		// client's NumericTags and Extensions arguments.
		var additionalInf = new TelegramSerializationAdditionalInfo (context.Arugments.NumericTags, context.Arugments.Extensions);

		return _serializationWriterFactory.CreateInstance ().Serialize (obj, obj.GetSerializedObjectName (additionalInf), additionalInf);
	}

	protected override string GetHttpHeader (IBosMonHttpListenerContext context, IHttpChannelContext httpContext)
	{
		// The header and footer use the same factory-name test, so a matching pair wraps the HTTP
		// output.
		if (_serializationWriterFactory != null && _serializationWriterFactory.Name == StringTable.ie (-1719610388)) {
			if (httpContext.Arugments.NumericTags)
				return StringTable.ie (-1719610374);
			return StringTable.ie (-1719608260);
		}

		return base.GetHttpHeader (context, httpContext);
	}

	protected override string GetHttpFooter (IBosMonHttpListenerContext context, IHttpChannelContext httpContext)
	{
		if (_serializationWriterFactory != null && _serializationWriterFactory.Name == StringTable.ie (-1719610388)) {
			if (httpContext.Arugments.NumericTags)
				return StringTable.ie (-1719608241);
			return StringTable.ie (-1719608231);
		}

		return base.GetHttpFooter (context, httpContext);
	}

	/// <summary>
	/// The result is built in order: an optional prefix for one writer type, then the base header,
	/// then a serialized flag object.
	/// </summary>
	protected override string GetWsHeader (IBosMonHttpListenerContext context, IWsChannelContext wsContext)
	{
		var additionalInf = new TelegramSerializationAdditionalInfo (wsContext.Arugments.NumericTags, wsContext.Arugments.Extensions);
		var info = string.Empty;

		if (_serializationWriterFactory != null) {
			if (_serializationWriterFactory.Name == StringTable.ie (-1719610388))
				info += StringTable.ie (-1719603526);
		}

		info += base.GetWsHeader (context, wsContext);

		var wsinfo = new FlagSerializable ();
		info += _serializationWriterFactory.CreateInstance ().Serialize (wsinfo, wsinfo.GetSerializedObjectName (additionalInf), additionalInf);

		return info;
	}

	protected override async Task GetFromCacheAsync (IBosMonHttpListenerContext context, IHttpChannelContext ctx, GetFromCacheCallback callback, CancellationToken ct)
	{
		var success = new SerializableFilter (async delegate (IBosMonSerializable obj, CancellationToken token) {
			var serialized = Serialize (ctx, obj);

			// An object with no serialization for this context reports true without calling the
			// callback, so nothing is written for it.
			if (serialized == null)
				return true;

			var ok = await callback (serialized, ct).ConfigureAwait (false);
			// The delivery is logged after each callback, whatever the callback returned.
			Host.AddMessage (MessageType.Info, StringTable.ie (-1719610517) + ctx.LoginName + StringTable.ie (-1719610754) + IPAddressEx.ToString (context.Request.RemoteEndPoint.Address) + StringTable.ie (-1719610807));
			return ok;
		});

		if (_telegramStorage != null) {
			var info = new TelegramSerializationAdditionalInfo (ctx.Arugments.NumericTags, ctx.Arugments.Extensions);
			var serializer = _serializationWriterFactory.CreateInstance ();

			// Since takes precedence over Num. Since = 0 replays ascending from 0; Since = -1 with
			// Num = 20 requests 20 telegrams; Since < 0 with Num <= 0 replays nothing.
			if (ctx.Arugments.Since >= 0) {
				await _telegramStorage.SendAsync (ctx.LoginName, ctx.Arugments.Since, FetchOptions.Ascending, success, ct).ConfigureAwait (false);
			} else if (ctx.Arugments.Num > 0) {
				await _telegramStorage.SendAsync (ctx.LoginName, ctx.Arugments.Num, FetchOptions.Ascending, success, ct).ConfigureAwait (false);
			}
		}
	}

	protected override void OnWsMessageSent (IBosMonHttpListenerContext context, IWsChannelContext wsContext)
	{
		base.OnWsMessageSent (context, wsContext);
		Host.AddMessage (MessageType.Info, StringTable.ie (-1719610849) + wsContext.LoginName + StringTable.ie (-1719610754) + IPAddressEx.ToString (context.Request.RemoteEndPoint.Address) + StringTable.ie (-1719610807));
	}

	protected override void OnHttpMessageSent (IBosMonHttpListenerContext context, IHttpChannelContext httpContext)
	{
		base.OnHttpMessageSent (context, httpContext);
		Host.AddMessage (MessageType.Info, StringTable.ie (-1719610849) + httpContext.LoginName + StringTable.ie (-1719610754) + IPAddressEx.ToString (context.Request.RemoteEndPoint.Address) + StringTable.ie (-1719610807));
	}

	protected override void OnWsMessageReceived (IBosMonHttpListenerContext context, IWsChannelContext wsContext, MessageEventArgs e)
	{
		// The base handler runs first; text that does not parse to a JSON object, or has no
		// registered name, is then dropped.
		base.OnWsMessageReceived (context, wsContext, e);
		JsonObject json = SimpleJson.DeserializeObject<JsonObject> (e.Data);

		if (json != null) {
			object data;
			if (_deserializationFactory.TryDeserialize (json, out data)) {
				// A deserialized response only looks up an event processor; nothing further is
				// done with it.
				if (data is IResponse) {
					var eventProc = Host.GetEventProcessor (StringTable.ie (-1719608148));
				} else {
					var request = data as AlarmActivityRequest;
					if (request != null) {
						// The activity key is the client-supplied id plus a value derived from the
						// signed-in user name; the activity found must also be one FindActivityByLogin
						// gives this login, as another id can give another login's key.
						int alarm = request.ActivityId + Misc.CreateUID (context.Username);
						TextAlarmActivity alarmActivity;
						// An unknown id, a missing activity or another login's activity is ignored
						// silently; a match is marked as acted upon.
						if (TryFindAlarmActivity (alarm, out alarmActivity) && FindActivityByLogin (context.Username, new AlarmEventActivity [] { alarmActivity }) != null)
							alarmActivity.SetState (AlarmEventActivity.STATES.ACTED_UPON);
					}
				}
			}
		}
	}

	sealed class AlarmActivityRequest
	{
		public readonly int ActivityId;

		public AlarmActivityRequest (JsonObject json)
		{
			// The field's string form goes through int.Parse, so a non-numeric value throws while
			// the request is being built.
			ActivityId = int.Parse (json [StringTable.ie (-1719602147)].ToString ());
		}
	}

	sealed class FlagSerializable : IBosMonSerializable
	{
		/// <summary>
		/// GetWsHeader creates this object without setting the flag, so the header always carries
		/// false.
		/// </summary>
		public bool IsEnabled;

		public void GetSerializedData (IBosMonSerializationWriter writer, IBosMonSerializationAdditionalInfo additionalInfo)
		{
			// Writes a single boolean field between Begin and End, under a fixed object name.
			writer.Begin ();
			writer.Write (StringTable.ie (-1719602086), IsEnabled);
			writer.End ();
		}

		public string GetSerializedObjectName (IBosMonSerializationAdditionalInfo additionalInfo)
		{
			return StringTable.ie (-1719610453);
		}
	}

	sealed class LabelHolder
	{
		public string Label;

		public LabelHolder (JsonObject json)
		{
			object value;
			// Label stays null when the key is absent; otherwise it holds the value's string form.
			if (json.TryGetValue (StringTable.ie (-1719610555), out value))
				Label = value.ToString ();
		}
	}
}
