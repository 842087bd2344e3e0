/*
 * Receives telegrams from a remote demodulator over one long-lived HTTP response and republishes
 * them as TelegramReceived events. StartCore stops any running receiver and then starts a
 * background thread. That thread builds the request URI from the settings, checks DNS and waits
 * for a process-wide two-second gap between connection attempts. It then reads the response stream
 * in 256-byte chunks into LineStreamParser. The parser splits bytes into lines, collects the lines
 * between the configured XML begin and end markers, and raises the event with the parsed telegram.
 * StopCore aborts the request, closes the response and signals the wait event so the thread can be
 * joined. Connection state changes go through ChangeState from the receiver thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using BosMon.Data;
using BosMon.Utils;
using BosMon.Exceptions;
using BosMon.Data.Telegrams;
using DemodWaveBML.RangeAlarm;
using TelegramNetIO;
using InChannel = TelegramNetIO.InChannel;

/// <summary>
/// Telegram stream received from a remote BOSMON demodulator over HTTP.
/// </summary>
internal sealed class TelegramStreamChannel : TelegramSourceBase, IConnectionEvents
{
	/// <summary>
	/// Keeps state between chunks: up to 1024 carried bytes of an incomplete line, and the XML
	/// collected since the begin marker.
	/// </summary>
	private sealed class LineStreamParser
	{
		public EventHandler<TelegramReceivedEventArgs> TelegramReceived;
		private StringBuilder telegramXmlBuffer;
		private byte[] buffer;
		private int bufferDataSize;
		private MonitorSettingsTemplate config;

#region ctors
		public LineStreamParser(MonitorSettingsTemplate config)
		{
			// Starts with an empty delegate so the event can be raised without a null check.
			TelegramReceived = delegate {};
			buffer = new byte[1024];
			this.config = config;
		}
#endregion

		/// <summary>
		/// Lines outside a begin/end pair are dropped. Trimming here also removes any CR, LF or
		/// spaces that ProcessChunk left on a line.
		/// </summary>
		private void processLine(string line)
		{
			line = line.Trim();

			if (telegramXmlBuffer == null)
			{
				if (line.Equals(this.config.XmlTelegramBegin, StringComparison.OrdinalIgnoreCase))
				{
					telegramXmlBuffer = new StringBuilder();
					telegramXmlBuffer.AppendLine(line);
				}
			}
			else
			{
				telegramXmlBuffer.AppendLine(line);
				if (line.Equals(this.config.XmlTelegramEnd, StringComparison.OrdinalIgnoreCase))
				{
					//Raise event when xml telegram is read completly from input stream
					ITelegram t;
					// The collection is cleared after the end marker whether or not parsing
					// succeeds, so a bad telegram does not swallow the next one. Last-seen is
					// stored only for parsed telegrams and feeds the 'since' value of the next
					// connection.
					if (XmlTelegramFactory.TryFromXml(telegramXmlBuffer.ToString(), this.config.GetUniqueId(), out t, true, false))
					{
						this.config.SetLastSeen(t.Timestamp);
						TelegramReceived(this, new TelegramReceivedEventArgs(t));
					}

					telegramXmlBuffer = null;
				}
			}
		}

		/// <summary>
		/// Called on each new connection so a partial line or telegram from the previous stream is
		/// discarded.
		/// </summary>
		public void Reset()
		{
			this.telegramXmlBuffer = null;
			this.bufferDataSize = 0;
		}

		/// <summary>
		/// Appends to the carry buffer and returns how many bytes fit. Bytes beyond the 1024-byte
		/// capacity are dropped.
		/// </summary>
		private int addToBuffer(byte[] memory, int pos, int len)
		{
			if (this.bufferDataSize + len > this.buffer.Length)
				len = this.buffer.Length - this.bufferDataSize;

			Array.Copy(memory, pos, this.buffer, this.bufferDataSize, len);
			this.bufferDataSize += len;

			return len;
		}

		/// <summary>
		/// Walks the chunk for LF bytes. For "AB\r\n" with lastPos 0, the LF is at pos 3, so
		/// copySize is 4, and the preceding CR lowers it to 3, giving "AB\r", which processLine
		/// trims. Bytes after the last LF go to the carry for the next chunk.
		/// </summary>
		public void ProcessChunk(byte[] data, int size)
		{
			int lastPos = 0;
			int nextFreePos = -1;

			for (int pos = 0; pos < size; pos ++)
			{
				if (data[pos] == '\x000A')
				{
					//Extract line (maybe from this.buffer)
					int copySize = pos - lastPos + 1;

					// With copySize 1, the LF sits at lastPos, so the guard stops the check from
					// reading data[-1] when pos is 0.
					if (copySize > 1)
					{
						if (data[pos - 1] == '\x000D')
							copySize --;
					}

					if ((copySize + this.bufferDataSize) > 0)
					{
						string line;
						if (this.bufferDataSize > 0)
						{
							// The carry and the new bytes are decoded together, so a multi-byte
							// UTF-8 character that straddles two chunks stays whole.
							line = Encoding.UTF8.GetString(this.buffer.Take(this.bufferDataSize).Concat(data.Skip(lastPos).Take(copySize)).ToArray());
							this.bufferDataSize = 0;
						}
						else
						{
							line = Encoding.UTF8.GetString(data, lastPos, copySize);
						}
						processLine(line);
					}

					lastPos = pos + 1; // one past LF

					// Records the last LF position. With no LF, it stays -1, so the increment
					// below carries the whole chunk.
					nextFreePos = pos;
				}
			}

			//Copy the remaining data to this.buffer
			nextFreePos++;
			if (nextFreePos < size)
				this.addToBuffer(data, nextFreePos, size - nextFreePos);
		}
	}

	/// <summary>
	/// receiverThread and receiverRunning are written by StartCore and StopCore and read by the
	/// receiver loop, where a false flag ends it.
	/// </summary>
	private Thread receiverThread;
	private bool receiverRunning;
	private HttpWebResponse httpResponse;
	private HttpWebRequest httpRequest;
	private MonitorSettingsTemplate config;
	private LineStreamParser telegramReader;
	private AppContext ctrl_;
	private IRangeAlarmHandler rangeAlarm;

	/// <summary>
	/// wakes up the receiver thread while it is waiting
	/// </summary>
	private AutoResetEvent receiverThreadSignal = new AutoResetEvent(false);

#region ctors
	/// <summary>
	/// A null config is refused because every property and the parser read from it.
	/// </summary>
	public TelegramStreamChannel(AppContext ctrl, MonitorSettingsTemplate config) : base(ctrl)
	{
		if (config == null)
			throw new BosMonArgumentNullException();

		this.config = config;
		this.telegramReader = new LineStreamParser(config);

		ctrl_ = ctrl;
	}
#endregion
	/// <summary>
	/// Static, so the gap enforced by comThreadWaitForAccess applies across all channel instances
	/// in the process, not per channel.
	/// </summary>
	private static long lastRequestToHost = 0;
	private static volatile object lastRequestToHostLock = new object();

	public MonitorSettingsTemplate GetConfig() { return this.config; }
	protected void SetConfig(MonitorSettingsTemplate cfg) { this.config = cfg; }
	ChannelBase IConnectionEvents.GetSettings() { return GetConfig(); }
#region overriden public members
	/// <summary>
	/// Handlers attach straight to the parser's delegate and are invoked on the receiver thread.
	/// </summary>
	public override void AddTelegramReceivedHandler(EventHandler<TelegramReceivedEventArgs> handler)
	{
		telegramReader.TelegramReceived += handler;
	}

	public override void RemoveTelegramReceivedHandler(EventHandler<TelegramReceivedEventArgs> handler)
	{
		telegramReader.TelegramReceived -= handler;
	}

	public override bool GetEnabled()
	{
		return this.config.IsEnabled();
	}

	protected override void SetEnabled(bool value)
	{
		this.config.SetEnabled(value);
	}

		public override int Id
		{
			get { return this.config.GetUniqueId(); }
		}

		public override string SourceName
		{
			get { return Description + " link"; }
		}

		public override string Description
		{
			get { return this.config.GetLabel(); }
		}

		public override ITelegramInputProvider Provider
		{
			get { return base.GetHost().GetStreamProvider(); }
		}

		public override string MonitoredSourceGroupName { get { return "Demodulator"; } }

		public override int MonitoredSourceId { get { return this.config.GetUniqueId(); } }

		public override string MonitoredSourceName { get { return this.config.GetLabel(); } }
#endregion

		/// <summary>
		/// Builds scheme, host, port, output path and a query. With ReloadOnChange, history resumes
		/// one millisecond after the last seen telegram. With nothing seen yet, it uses the load
		/// mode instead. For example, HOURS with 2 hours subtracts 2*3600*1000*10000 =
		/// 72,000,000,000 ticks from now.
		/// </summary>
		private string prepareConnectionString()
		{
			string ret = "/connect:raw";

			if (this.config.GetReloadOnChange())
			{
				if (this.config.GetLastSeen() > 0)
				{
					ret += string.Format("&since={0}", Misc.ConvertToUnixTimestampMilli(this.config.GetLastSeen(), false) + 1);
				}
				else
				{
					switch (this.config.GetLoadMode())
					{
						case MonitorSettingsTemplate.LOAD_MODES.LINES:
						ret += string.Format("&num={0}", this.config.GetHistoryLimit());
						break;

						case MonitorSettingsTemplate.LOAD_MODES.HOURS:
						ret += string.Format("&since={0}", Misc.ConvertToUnixTimestampMilli(DateTime.Now.Ticks - (((long)this.config.GetHourCount()) * 3600 * 1000 * 10000), false));
						break;

						case MonitorSettingsTemplate.LOAD_MODES.ALL:
						ret += "&num=-1";
						break;
					}
				}
			}

			string connectionString = string.Format(@"{0}{1}:{2}", this.config.GetSecure() ? @"https://" : @"http://", this.config.GetHost(), this.config.GetPort());
			// HTTP and W3C_WEBSOCKET produce the same URI, and any other mode throws.
			switch (this.config.GetMode())
			{
				case ChannelBase.AlarmState.HTTP:
				connectionString += string.Format(@"{0}{1}", this.config.GetOutputPath(), ret);
				break;

				case ChannelBase.AlarmState.W3C_WEBSOCKET:
				connectionString += string.Format(@"{0}{1}", this.config.GetOutputPath(), ret);
				break;

				default:
				throw new BosMonIOException("InChannel.prepareConnectionString unsupported protocol");
			}

			return connectionString;
		}

	/// <summary>
	/// Timeout limits getting the response, and ReadWriteTimeout limits each stream read, so an
	/// idle stream raises an error in the read loop. An empty WebProxy means a direct connection.
	/// Basic auth sends base64 of "user:secret" encoded with Encoding.Default.
	/// </summary>
	private HttpWebRequest InitWebRequest(string strUri)
	{
		//
		// Initiates new HTTP connection
		//
		HttpWebRequest ret = (HttpWebRequest) WebRequest.Create(strUri);

		//
		// set up a Timeout
		//
		ret.Timeout = this.config.GetTimeoutMs();

		//
		// set up a rw timeout
		//
		ret.ReadWriteTimeout = this.config.GetIdleTimeoutMs();

		//
		// Proxy
		//
		ret.Proxy = !this.config.GetProxyEnabled() ? new WebProxy() : WebRequest.GetSystemWebProxy();

		//
		// Basic Auth
		//
		if (this.config.GetAuthenticationEnabled())
		{
			string credentials = this.config.GetUserName() + ":" + this.config.GetStoredSecret();
			credentials = Convert.ToBase64String(Encoding.Default.GetBytes(credentials));
			ret.Headers["Authorization"] = "Basic "+credentials;
		}

		return ret;
	}

	/// <summary>
	/// Returns early when receiverThreadSignal is set, which is how comThreadStop cuts retry delays
	/// short.
	/// </summary>
	private void waitFor(int timeout)
	{
		receiverThreadSignal.WaitOne(timeout);
	}

	private void signalComThreadAccessReq(string msg)
	{
		ChangeState(this, InChannel.InChannelState.Connecting, string.Format(@"Trying to connect to {0}. Trying it again in a few moments. {1}", config.GetLabel(), msg));
	}

	private void signalComThreadAccessReq()
	{
		ChangeState(this, InChannel.InChannelState.Connecting);
	}

	private void signalComThreadConnecting()
	{
		ChangeState(this, InChannel.InChannelState.Connecting);
	}

	private void signalComThreadConnected()
	{
		ChangeState(this, InChannel.InChannelState.Connected);
	}

	private void signalComThreadConnectionClosed()
	{
		ChangeState(this, InChannel.InChannelState.Disconnected);
	}

	private void signalComThreadConnectionError(string msg)
	{
		ChangeState(this, InChannel.InChannelState.Disconnected, msg);
	}

#region Start and stop receiving

	/// <summary>
	/// The order matters. Clearing receiverRunning ends the loop, aborting the request and closing
	/// the response unblock GetResponse or Read, and Set wakes a pending wait. Only after all of
	/// that does Join block until the thread exits.
	/// </summary>
	private void comThreadStop()
	{
		Thread thread = this.receiverThread;
		if (thread != null)
		{
			this.receiverThread = null;
			this.receiverRunning = false; //signals to comThread
			if (this.httpRequest != null)
			{
				this.httpRequest.Abort();//force comThread to stop
				this.httpRequest = null;
			}
			if (this.httpResponse != null)
			{
				this.httpResponse.Close();
				this.httpResponse = null;
			}
			this.receiverThreadSignal.Set();//wake comTread from wait()

			BosMonLog.WriteLine(LogSeverity.Debug, "InChannel", "BOSMON Receiver " + this.config.GetLabel(), "Stopping...");
			thread.Join(); //wait for thread to stop gracefully
			BosMonLog.WriteLine(LogSeverity.Debug, "InChannel", "BOSMON Receiver " + this.config.GetLabel(), "Stopped.");
		}
	}

	private void comThreadStart()
	{
		Thread tr = new Thread(new ThreadStart(this._comThreadReceiveFunction));
		tr.IsBackground = true;
		this.receiverThread = tr;
		this.receiverRunning = true;
		// Clears a Set left by an earlier stop so the new thread's first wait is not skipped.
		this.receiverThreadSignal.Reset();
		tr.Start();
	}

	/// <summary>
	/// Claims the shared slot only if more than ms have passed since the last claim. For example,
	/// 2000 ms is 20,000,000 ticks. Otherwise it sleeps ms and retries until it claims the slot or
	/// the receiver stops.
	/// </summary>
	private void comThreadWaitForAccess(int ms)
	{
		//read time stamp of last request to host (should be thread safe)
		do
		{
			lock (TelegramStreamChannel.lastRequestToHostLock)
			{
				if (TelegramStreamChannel.lastRequestToHost + ms * 10000L < DateTime.Now.Ticks)
				{
					TelegramStreamChannel.lastRequestToHost = DateTime.Now.Ticks;
					break;
				}
			}

			this.waitFor(ms);

		} while (this.receiverRunning);
	}

	/// <summary>
	/// separate thread function for connecting to server
	/// </summary>
	private void _comThreadReceiveFunction()
	{
		// round counts attempts since the last successful connection. Round 0 connects at once,
		// rounds 1-29 wait 60 s first, and later rounds wait 300 s.
		uint round = 0;
		HttpWebResponse webResponse = null;

		try
		{
			HttpWebRequest webRequest = null;
			byte[] buff = new byte[256];

			while (this.receiverRunning)
			{
				if (round > 0)
				{
					if (round < 30)
					{
						this.signalComThreadAccessReq(@"From the last connection attempt, connecting to server went wrong. Maybe the question of this starting from the scratch shall be considered:
- Server related questions:
- Is the server up and operational correctly?;
- Is this device registered to the server?;
- Is a datastream of this device initialized to the server?;
- Is an authentication method enabled at the server?;
- Is BOSMON supporting the authentication method which is enabled at the server?, and/or;
- Is user/device credentials (username/password, or keystore) provided correctly?.
- Is Device\'s communication Protocol supported at Datastream?.
- Client related questions:
- Is BOSMON configured properly according the answers to the above server related questions?;
- Is https support needed?, and/or;
- Are Global configurations of total concurrent connections sufficient?.
- Is there enough of system resources such as virtual memory, active concurrent connections, etc.;
- Is BOSMON restarted in ordeer to free up the unneeded system resources such as (virtual) memory, un-needed and/or unclosed connections, etc.?.");
						this.waitFor(60000);
					}
					else
					{
						this.signalComThreadAccessReq(@"From the last connection attempt, connecting to server went wrong. Maybe the question of this starting from the scratch shall be considered:
- Server related questions:
- Is the server up and operational correctly?;
- Is this device registered to the server?;
- Is a datastream of this device initialized to the server?;
- Is an authentication method enabled at the server?;
- Is BOSMON supporting the authentication method which is enabled at the server?, and/or;
- Is user/device credentials (username/password, or keystore) provided correctly?.
- Is Device\'s communication Protocol supported at Datastream?.
- Client related questions:
- Is BOSMON configured properly according the answers to the above server related questions?;
- Is https support needed?, and/or;
- Are Global configurations of total concurrent connections sufficient?.
- Is there enough of system resources such as virtual memory, active concurrent connections, etc.;
- Is BOSMON restarted in ordeer to free up the unneeded system resources such as (virtual) memory, un-needed and/or unclosed connections, etc.?.");
						this.waitFor(300000);
					}
					// A stop during the delay ends the loop before another connection is
					// attempted.
					if (!this.receiverRunning)
						break;
					this.signalComThreadAccessReq();
				}
				else
				{
					this.signalComThreadConnecting();
				}
				round++;

				string uri = this.prepareConnectionString();
				BosMonLog.WriteLine(LogSeverity.Debug, "InChannel", "BOSMON Receiver ", "uri=" + uri);
				this.httpRequest = webRequest = this.InitWebRequest(uri);

				//check first if IP name or ip is given
				IPAddress iphost = null;
				// Anything other than an IPv4 literal, including an IPv6 literal, is resolved
				// first. A DNS failure reports an error, and continue falls back to the retry
				// delay.
				if ((!IPAddress.TryParse(this.config.GetHost(), out iphost))||(iphost.AddressFamily != AddressFamily.InterNetwork))
				{
					//try to resolve host name to check DNS first
					try
					{
						Dns.GetHostEntry(this.config.GetHost());
					}
					catch (SocketException se)
					{
						BosMonLog.WriteLine(LogSeverity.Debug, "InChannel", "BOSMON Receiver ", "DNS error: "+se.ToString());
						this.signalComThreadConnectionError(se.Message);
						continue;
					}
				}
				//2s delay back to back request
				this.comThreadWaitForAccess(2000);

				try
				{
					webResponse = (HttpWebResponse) webRequest.GetResponse();
					this.httpResponse = webResponse;
				}
				catch (Exception ec)
				{
					this.signalComThreadConnectionError(ec.Message);
					BosMonLog.WriteLine(LogSeverity.Debug, "InChannel", "BOSMON Receiver ", "Cannot connect " + uri + ", delaying...: " + ec.ToString());
					if (webResponse != null)
						webResponse.Close();

					continue; //delay connecting
				}

				this.signalComThreadConnected();

				this.telegramReader.Reset();
				// Resetting round means a stream that later ends is reconnected without the 60 s
				// delay, subject only to the 2 s gate.
				round = 0;

				using (Stream netstream = webResponse.GetResponseStream())
				{
					try
					{
						int rcnt;
						while (this.receiverRunning && ((rcnt = netstream.Read(buff, 0, buff.Length)) > 0))
						{
							this.telegramReader.ProcessChunk(buff, rcnt);
						}
					}
					#region iexception_handling
					catch (Exception a)
					{
						// An exception caused by StopCore aborting the connection is logged but
						// not reported as an error state.
						if (this.receiverRunning)
						this.signalComThreadConnectionError(a.Message);
						BosMonLog.WriteLine(LogSeverity.Debug, "InChannel", "BOSMON Receiver ", "Receiver thread got exception : " + a.ToString());
					}
					#endregion
				}

				webResponse.Close();
			}

			// Reached only when the loop sees receiverRunning false, so a stopped channel ends
			// Disconnected without a message.
			this.signalComThreadConnectionClosed();
		}
		#region iexception_handling
		catch (Exception a)
		{
			BosMonLog.WriteLine(LogSeverity.Debug, "InChannel", "BOSMON Receiver ", "Reeceiver thread got exception=" + a.ToString());
			this.signalComThreadConnectionError(a.Message);
		}
		#endregion
	}

	#endregion

	#region public methods
	/// <summary>
	/// Stopping first keeps at most one receiver thread per channel. The range alarm handler is
	/// created only for an enabled channel whose range alarm settings are enabled.
	/// </summary>
	public override void StartCore()
	{
		this.StopCore(); //stop previous thread if there is any running

		if (this.GetEnabled())
		{
			var s = this.config.GetRangeAlarmConfiguration();
			if(s.Enabled)
			{
				rangeAlarm = RangeAlarmManager.CreateHandler(Id, Id, s);
				rangeAlarm.Start();
			}
			else
				rangeAlarm = null;

			this.comThreadStart();
		}
	}

	/// <summary>
	/// Stops the range alarm before joining the receiver thread.
	/// </summary>
	public override void StopCore()
	{
		if (rangeAlarm != null)
			rangeAlarm.Stop();

		this.comThreadStop();
	}

#endregion
}
