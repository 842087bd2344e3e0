/*
 * Receives telegrams as tab-separated text lines over a TCP connection and raises them through
 * telegramReceived. The overridden TcpChannel hooks share the work: OnStarting creates the POCSAG
 * repetition handler, OnBeforeConnect makes a fresh ChannelSession and waits out a back-off on
 * retries, OnConnected registers the CheckKeepAlive timer, and OnData parses lines. OnDisconnected
 * and OnClosed undo that setup. ChannelSession holds the per-connection state that OnData and the
 * timer callback share: last activity time, the unfinished line, the last ZVEI telegram, and
 * whether any data has arrived yet.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Data;
using System.Data.SqlClient;
using BosMon.Data;
using BosMon.Exceptions;
using BosMon.Data.Processors;
using BosMon.Data.Telegrams;
using BosMon.Gui;
using BosMon.Prefs;
using BosMon.Utils;
using DemodWaveBML.RepeatitionHandling;

#region Server

internal sealed class TelegramSocketChannel:TcpChannel,IConnectionEvents {

	public sealed class ChannelSession {
		/// <summary>
		/// DateTime.Now ticks of the last received data or sent keep-alive; CheckKeepAlive compares
		/// them with the configured timeouts.
		/// </summary>
		public long LastActivityTicks = 0;
		/// <summary>
		/// Previous ZVEI telegram on this connection, used to detect a repeat of the same address.
		/// </summary>
		public ZveiTelegram LastZveiTelegram = null;
		public PocsagTelegram LastPocsagTelegram = null;
		public Stream Stream = null;
		/// <summary>
		/// The text after the last CR or LF of the reads so far: the start of a line still to come.
		/// </summary>
		public string LineTail = String.Empty;
		/// <summary>
		/// True until the first data arrives; it selects which timeout CheckKeepAlive applies.
		/// </summary>
		public bool IsInitializing = true;
		/// <summary>
		/// Lets SignalStop wake a reconnect back-off sleep at once.
		/// </summary>
		public readonly AutoResetEvent SleepEvent = new AutoResetEvent( false );
	}

	private SettingsData settings;
	protected ChannelSession session;
	/// <summary>
	/// Reconnect attempts since OnStarting; OnBeforeConnect uses it to pick the back-off.
	/// </summary>
	private int connectionTryCount;

	/// <summary>
	/// While set, POC telegrams go through this handler and come back via
	/// pocsagHandler_TelegramEvent instead of being raised directly.
	/// </summary>
	private IPocsagRepeatitionHandler pocsagRepeatitionHandler;

	public TelegramSocketChannel( AppContext context, SettingsData settings ):base( context ) {
		if ( settings==null ) { throw new BosMonArgumentNullException(); }

		SetSettings( settings );
		this.settings=settings;
	}

	/// <summary>
	/// Forwards telegrams released by the repetition handler; exceptions from listeners are logged
	/// rather than passed back into the handler.
	/// </summary>
	private void pocsagHandler_TelegramEvent( object sender, TelegramEventArgs e ) {
		try {
			telegramReceived.Invoke( this, new TelegramReceivedEventArgs( e.Telegram ) );
		} catch ( Exception ex ) {
			BosMonLog.WriteException( LogSeverity.Error, "NetIO", "NetIO-Controller", ex );
		}
	}

	private void SleepStateMachine( int ms ) {
		// Blocks for up to ms milliseconds, returning early when SignalStop sets SleepEvent.
		session.SleepEvent.WaitOne( ms, false );
	}

	/// <summary>
	/// Timer callback that receives the session passed at registration. Before the first data, it
	/// closes the stream once nothing has arrived within the retry delay. After that, it writes one
	/// newline whenever the connection was idle longer than the cache duration.
	/// </summary>
	private void CheckKeepAlive( object timerState ) {
		ChannelSession state=(ChannelSession)timerState;
		Stream stream=state.Stream;

		if ( stream!=null ) {

			if ( state.IsInitializing && settings.GetRetryDelay()>0 ) {
				long lastOutTicks=state.LastActivityTicks;

				// For example, a retry delay of 30000 ms gives 300,000,000 ticks; the stream
				// closes when LastActivityTicks is older than now minus that.
				if ( lastOutTicks<DateTime.Now.Ticks-settings.GetRetryDelay()*TimeSpan.TicksPerMillisecond ) {
					BosMonLog.WriteLine( LogSeverity.Info, "NetIO", "NetIO-TimeOut", "Connection closed by keep alive timeout" );
					ChangeState( this, TelegramNetIO.InChannel.InChannelState.Disconnected, "NetIOStatus_Disconnected" );
					stream.Close();
					return;
				}
			}

			if ( !state.IsInitializing && settings.GetCacheDuration()>0 ) {
				long lastOutTicks=state.LastActivityTicks;
				if ( lastOutTicks<DateTime.Now.Ticks-settings.GetCacheDuration()*TimeSpan.TicksPerMillisecond ) {
					string keepAlive="\n";
					// Updated before the write, so the next keep-alive waits a full cache duration
					// even if this write fails.
					state.LastActivityTicks=DateTime.Now.Ticks;
					byte[] data=Encoding.GetEncoding( 28591 ).GetBytes( keepAlive );
					try {
						GetStream().Write( data, 0, data.Length );
					} catch ( Exception ex ) {
						BosMonLog.WriteLine( LogSeverity.Error, "NetIO", "NetIO-TimeOut", "Connection closed by network error: " + ex.Message );
						stream.Close();
					}
				}
			}
		}
	}

	/// <summary>
	/// Logs the error and closes the stream if one exists, which ends the connection.
	/// </summary>
	protected override void OnError( Exception ex ) {
		BosMonLog.WriteLine( LogSeverity.Error, "NetIO", "NetIO-TcpServer", "Connection lost: " + ex.Message );
		if ( GetStream()!=null ) {
			GetStream().Close();
		}
	}

	protected override void OnData( byte[] data, int bytesRead ) {

		// Code page 28591 maps each byte to one char. The unfinished line from the previous read
		// goes in front of the new text.
		string text=session.LineTail+Encoding.GetEncoding( 28591 ).GetString( data, 0, bytesRead );
		if ( text.Length>0 ) {
			uint telegramFlags=0;

			int lastPos=text.IndexOfAny( new char[]{ '\r', '\n' } );
			int curPos=0;

			session.LastActivityTicks=DateTime.Now.Ticks;
			// The first data switches the timer from the retry-delay interval to the
			// cache-duration interval; a negative cache duration leaves no timer.
			if ( session.IsInitializing ) {
				session.IsInitializing=false;

				AppContext.Timers.Unregister( new StateChangedCallback( CheckKeepAlive ) );

				if ( settings.GetCacheDuration()>=0 ) {
					AppContext.Timers.Register( new StateChangedCallback( CheckKeepAlive ), session, settings.GetCacheDuration() );
				}
			}

			// Only text up to the last CR or LF is parsed; a line without a terminator at the end
			// of a read is kept and completed by the next read.
			while ( lastPos>=0 ) {
				string[] toks;
				ITelegram telegram=null;
				// Only lines with more than one tab-separated field count. The first field selects
				// FMS, POC or ZVE, ignoring case.
				toks=text.Substring( curPos, lastPos-curPos ).Split( new char[]{ '\t' } );
				if ( toks.Length>1 ) {
					if ( toks[0].Equals( "FMS", StringComparison.OrdinalIgnoreCase ) && toks.Length>=15 ) {
						string incident=String.Empty;
						byte direction=0;
						byte status=0;

						telegramFlags=0;

						// If field 8 starts with '1', direction bit 2 is set, and a field 11 not
						// starting with '0' takes field 13 as the incident with flag bit 2.
						// Otherwise, a field 10 starting with '2' takes the incident too.
						if ( toks[8].Length>0 && toks[8][0]=='1' ) {
							direction|=2;
							if ( toks[11].Length>0 && toks[11][0]!='0' ) {
								incident=toks[13];
								telegramFlags|=2;
							}
						} else if ( toks[10].Length>0 && toks[10][0]=='2' ) {
							incident=toks[13];
							telegramFlags|=2;
						}

						// Raised only when field 12 is one char, field 1 is a valid address, and
						// field 6 parses as a byte; "300" fails the parse and drops the line.
						if ( toks[12].Length==1 && FmsTelegram.IsAddressValid( toks[1] ) && Byte.TryParse( toks[6], out status ) ) {
							telegram=new FmsTelegram( AppContext.GetTelegramSources().GetUniqueTimestamp(), toks[1], status, direction, telegramFlags, GetSettings().GetUniqueId(), incident, null );
							telegramReceived.Invoke( this, new TelegramReceivedEventArgs( telegram ) );
						}
					} else if ( toks[0].Equals( "POC", StringComparison.OrdinalIgnoreCase ) && toks.Length>=5 ) {
						char pocsagSpeed;

						// Pads the address with zeros to seven digits; "1234" becomes "0001234".
						toks[1]=toks[1].PadLeft( 7, '0' );

						pocsagSpeed=toks[2].Length>0 ? toks[2][0] : '\0';
						if ( PocsagTelegram.IsAddressValid( toks[1] ) && pocsagSpeed>='1' && pocsagSpeed<='4' ) {
							// Speed digits '1' to '4' map to "a" to "d"; '3' gives 'a'+2, which is
							// "c". Any other speed drops the line.
							telegram=new PocsagTelegram( AppContext.GetTelegramSources().GetUniqueTimestamp(), toks[1], toks[3], ((char)( 'a'+( pocsagSpeed-'1' ) )).ToString(), 0, GetSettings().GetUniqueId(), null );

							if ( pocsagRepeatitionHandler!=null ) {
								pocsagRepeatitionHandler.AddTelegram( (BosMon.Data.Telegrams.PocsagTelegram)telegram );
							} else {
								telegramReceived.Invoke( this, new TelegramReceivedEventArgs( telegram ) );
							}
						}
					} else if ( toks[0].Equals( "ZVE", StringComparison.OrdinalIgnoreCase ) && toks.Length>=3 ) {
						bool differentialZvei;

						toks[1]=toks[1].PadLeft( 5, '0' );

						telegramFlags=0;

						if ( ZveiTelegram.IsAddressValid( toks[1] ) ) {

							telegram=new ZveiTelegram( AppContext.GetTelegramSources().GetUniqueTimestamp(), toks[1], telegramFlags, GetSettings().GetUniqueId(), null );

							// A telegram is differential when the previous one had the same
							// address and its timestamp plus the read timeout is not earlier than
							// the new timestamp. Flag bit 1 then marks it.
							differentialZvei=session.LastZveiTelegram!=null &&
							session.LastZveiTelegram.Address==telegram.Address &&
							session.LastZveiTelegram.Timestamp+((SettingsData)GetSettings()).GetReadTimeout()*TimeSpan.TicksPerMillisecond>=telegram.Timestamp;
							if ( differentialZvei ) {
								telegramFlags|=1;
								telegram.Flags=telegramFlags;
							}
							session.LastZveiTelegram=(ZveiTelegram)telegram;

							telegramReceived.Invoke( this, new TelegramReceivedEventArgs( telegram ) );

							// Each valid ZVE line also raises a ZveiDtmfTelegram with the same
							// address and flags, after the ZveiTelegram.
							telegram=new ZveiDtmfTelegram( AppContext.GetTelegramSources().GetUniqueTimestamp(), toks[1], null, telegramFlags, GetSettings().GetUniqueId(), null );
							telegramReceived.Invoke( this, new TelegramReceivedEventArgs( telegram ) );
						}
					}
				}

				// Skips the whole run of CR and LF, so CRLF pairs and blank lines yield no empty
				// lines; "A\r\nB\n" parses A, then B.
				curPos=lastPos;
				while ( curPos<text.Length && ( text[curPos]=='\r' || text[curPos]=='\n' ) ) {
					curPos++;
				}

				lastPos=text.IndexOfAny( new char[]{ '\r', '\n' }, curPos );
			}
			// Keeps the text after the last terminator for the next read. "ZVE\t12345\nPO" parses
			// the ZVE line and keeps "PO"; with no terminator at all, the whole text is kept.
			session.LineTail=text.Substring( curPos );
		}
	}

	protected override void OnConnected() {
		base.OnConnected();
		session.Stream=GetStream();

		// The first timer interval is the retry delay, or the cache duration when the retry delay
		// is negative; if both are negative, no timer is registered.
		if ( settings.GetRetryDelay()>=0 ) {
			AppContext.Timers.Register( new StateChangedCallback( CheckKeepAlive ), session, settings.GetRetryDelay() );
		} else if ( settings.GetCacheDuration()>=0 ) {
			AppContext.Timers.Register( new StateChangedCallback( CheckKeepAlive ), session, settings.GetCacheDuration() );
		}

		// When GetUseSsl is set, a string of two table entries around GetMqttPassword is sent on
		// the socket straight after connecting.
		if ( settings.GetUseSsl() ) {
			string login=StringTable.Get( -1719609956 )+settings.GetMqttPassword()+StringTable.Get( -1719600464 );
			byte[] data=Encoding.GetEncoding( 28591 ).GetBytes( login );
			GetSocket().Send( data );
		}
	}

	protected override void OnDisconnected() {
		base.OnDisconnected();
		// Stops the timer and clears Stream, so a pending CheckKeepAlive tick finds no stream and
		// does nothing.
		AppContext.Timers.Unregister( new StateChangedCallback( CheckKeepAlive ) );
		session.Stream=null;
	}

	protected override void OnBeforeConnect() {
		base.OnBeforeConnect();
		// Each attempt starts with a new session, so the line tail, the last ZVEI telegram and the
		// activity time never carry over.
		session=new ChannelSession();
		session.IsInitializing=true;

		// Back-off: 60 s for each of the first 29 retries, then 300 s; SignalStop ends the wait
		// early.
		if ( connectionTryCount>0 ) {
			if ( connectionTryCount<30 ) {
				ChangeState( this, TelegramNetIO.InChannel.InChannelState.Connecting, StringTable.Get( -1719609880 ) );
				SleepStateMachine( 60000 );
			} else {
				ChangeState( this, TelegramNetIO.InChannel.InChannelState.Connecting, StringTable.Get( -1719609869 ) );
				SleepStateMachine( 300000 );
			}
		}
	}

	protected override void OnConnecting() {
		base.OnConnecting();
		// With DontLinger set, closing the socket does not wait for unsent data.
		GetSocket().SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.DontLinger, true );
		// Counts attempts for the back-off; OnStarting resets it.
		connectionTryCount++;
		session.Stream=GetStream();
	}

	protected override void SignalStop() {
		// Wakes any back-off sleep before the base stop handling runs.
		session.SleepEvent.Set();
		base.SignalStop();
	}

	protected override void OnStarting() {
		base.OnStarting();
		pocsagRepeatitionHandler=PocsagRepeatitionmManager.CreateHandler();
		pocsagRepeatitionHandler.TelegramEvent+=new TelegramEventHandler( pocsagHandler_TelegramEvent );

		// Resetting the count lets a fresh start connect without waiting.
		connectionTryCount=0;
	}

	protected override void OnClosed() {
		base.OnClosed();
		// Assumes OnStarting ran first and created the handler.
		pocsagRepeatitionHandler.TelegramEvent-=new TelegramEventHandler( pocsagHandler_TelegramEvent );
		pocsagRepeatitionHandler=null;
	}

	public override AlarmSettings GetSettings() {
		return base.GetSettings();
	}

	/// <summary>
	/// Keeps the typed SettingsData field in step with the base settings.
	/// </summary>
	protected override void SetSettings( AlarmSettings configuration ) {
		base.SetSettings( configuration );
		settings=(SettingsData)configuration;
	}

	ChannelBase IConnectionEvents.GetSettings() {
		return GetSettings();
	}

	public override bool GetEnabled() {
		return GetSettings().IsEnabled();
	}

	protected override void SetEnabled( bool value ) {
		GetSettings().SetEnabled( value );
	}

	#region Zugriffsmethoden
	public override int Id {
		get {
			return GetSettings().GetUniqueId();
		}
	}

	public override string SourceName {
		get {
			// A label of "Main" gives "Main (TCP Server)".
			return GetSettings().GetLabel()+" (TCP Server)";
		}
	}
	public override string Description {
		get {
			return GetSettings().GetLabel();
		}
	}
	public override string MonitoredSourceGroupName {
		get {
			return "Server";
		}
	}
	public override int MonitoredSourceId {
		get {
			return GetSettings().GetUniqueId();
		}
	}
	public override string MonitoredSourceName {
		get {
			return GetSettings().GetLabel();
		}
	}
	public override ITelegramInputProvider Provider {
		get {
			return base.GetHost().GetInputProvider();
		}
	}

	#endregion

}

#endregion
