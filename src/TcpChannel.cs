/*
 * Runs a background thread that connects over TCP to the host and port from the channel settings,
 * reads the stream in chunks and hands each chunk to OnData, reconnecting after every drop until
 * told to stop. StartCore and StopCore drive the thread. SignalStop sets a shared flag and event
 * and closes the live client and stream, so a blocked connect or read returns. Subclasses shape
 * the behaviour through the virtual hooks, which by default only report connection state changes.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using BosMon.Utils;
using TelegramNetIO.InChannel;

internal abstract class TcpChannel : TelegramSourceBase
{
    private AlarmSettings settings;

    private Stream? currentStream;

    private TcpClient? currentClient;

    private Thread? receiveThread;

    private object syncRoot = new object();

    /// <summary>
    /// Starts as true, so no loop runs until ResetStop clears it; the receive thread reads it, and
    /// the caller's thread sets it.
    /// </summary>
    private bool stopRequested = true;

    private ManualResetEvent stopEvent = new ManualResetEvent(initialState: false);

    public TcpChannel(AppContext context)
        : base(context)
    {
	}

	public virtual AlarmSettings GetSettings()
	{
		return settings;
	}

	protected virtual void SetSettings(AlarmSettings configuration)
	{
		settings = configuration;
	}

    protected Stream? GetStream()
    {
		return currentStream;
	}

	protected Socket? GetSocket()
	{
		return currentClient?.Client;
	}

	protected bool IsRunning()
	{
		return receiveThread?.IsAlive ?? false;
	}

	protected virtual void OnError(Exception ex)
	{
		ChangeState(this, InChannelState.Disconnected, ex.Message);
	}

	protected virtual void OnData(byte[] data, int bytesRead)
	{
	}

	protected virtual void OnConnecting()
	{
		ChangeState(this, InChannelState.Connecting);
	}

	protected virtual void OnBeforeConnect()
	{
	}

	protected virtual void OnConnected()
	{
		ChangeState(this, InChannelState.Connected);
	}

	protected virtual void OnDisconnected()
	{
		ChangeState(this, InChannelState.Disconnected);
	}

	protected virtual void OnStarting()
	{
	}

	protected virtual void OnClosed()
	{
		ChangeState(this, InChannelState.Disconnected);
	}

	/// <summary>
	/// Closing the client and stream makes a pending Read on the receive thread return or throw,
	/// and setting stopEvent ends a pending connect wait.
	/// </summary>
	protected virtual void SignalStop()
	{
		stopRequested = true;
		stopEvent.Set();
		TcpClient? client = currentClient;
		if (client != null)
		{
			client.Close();
			currentClient = null;
		}
		Stream? stream = currentStream;
		if (stream != null)
		{
			stream.Close();
			currentStream = null;
		}
	}

	protected virtual void ResetStop()
	{
		stopRequested = false;
		stopEvent.Reset();
	}

    /// <summary>
    /// receiveThread is cleared before Join, and Join blocks until ReceiveLoop has finished,
    /// including its OnClosed call.
    /// </summary>
    private void StopThread()
    {
		Thread? thread = receiveThread;
		if (thread != null)
		{
			SignalStop();
			receiveThread = null;
			thread.Join();
		}
	}

	private void StartThread()
	{
		Thread thread = new Thread(ReceiveLoop);
		thread.IsBackground = true;
		// The flag is cleared before the check, and the thread is started only if no SignalStop
		// has set it again in between.
		ResetStop();
		if (!stopRequested)
		{
			receiveThread = thread;
			thread.Start();
		}
	}

    private void ReceiveLoop()
    {
		try
		{
			// One buffer is reused for every read, so OnData overrides must use or copy the first
			// bytesRead bytes before returning.
			byte[] buffer = new byte[256];
			if (settings == null)
			{
				BosMonLog.WriteLine(LogSeverity.EXCEPTION, "InChannelMoxa", "InChannel", "Undefined moxa nport configuration pass to this channel");
				// Returning here still runs the finally block, so OnClosed is raised.
				return;
			}
			OnStarting();
			while (!stopRequested)
			{
				OnBeforeConnect();
				if (stopRequested)
				{
					break;
				}
				using (TcpClient client = new TcpClient())
				{
					currentClient = client;
					try
					{
						OnConnecting();
						try
						{
							IAsyncResult asyncResult = client.BeginConnect(settings.GetHost(), settings.GetPort(), null, null);
							using (asyncResult.AsyncWaitHandle)
							{
								// Index 0 is stopEvent. A stop request ends the connect wait, the
								// client is closed, and the exception thrown below sends control
								// back to the stop check at the top of the loop.
								if (WaitHandle.WaitAny(new WaitHandle[2] { stopEvent, asyncResult.AsyncWaitHandle }) == 0)
								{
									client.Close();
									throw new Exception("Сброс подключения");
								}
								client.EndConnect(asyncResult);
							}
						}
						catch (Exception ex)
						{
							OnError(ex);
							// continue skips OnDisconnected, so a failed connect is reported only
							// through OnError before the next attempt.
							continue;
						}
						if (stopRequested)
						{
							break;
						}
						using Stream stream = (currentStream = client.GetStream());
						try
						{
							OnConnected();
							while (!stopRequested)
							{
								int bytesRead = 0;
								try
								{
									if (!stream.CanRead)
									{
										break;
									}
									bytesRead = stream.Read(buffer, 0, buffer.Length);
									if (bytesRead > 0)
									{
										OnData(buffer, bytesRead);
										continue;
									}
									// A read of 0 bytes means the remote side closed the
									// connection; the loop ends and OnDisconnected follows.
									break;
								}
								catch (Exception ex)
								{
									// A read error ends the connection like a closed one: the
									// loop breaks and OnDisconnected is raised.
									OnError(ex);
									break;
								}
							}
						}
						finally
						{
							currentStream = null;
						}
					}
					finally
					{
						currentClient = null;
					}
				}
				// Raised after each connection that was established; the outer loop then tries
				// again unless a stop was requested.
				OnDisconnected();
			}
		}
		catch (Exception ex2)
		{
			BosMonLog.WriteLine(LogSeverity.EXCEPTION, "InChannelMoxa", "MoxaReceiver", "Moxa NPort port receive routine stopped by exception: " + ex2.ToString());
			// An unexpected exception ends the thread for good, with no further reconnect
			// attempts.
			OnError(ex2);
			return;
		}
		finally
		{
			try
			{
				OnClosed();
			}
			catch (Exception ex3)
			{
				BosMonLog.WriteLine(LogSeverity.EXCEPTION, "InChannelMoxa", "MoxaReceiver", "Moxa NPort port receive routine stopped by exception: " + ex3.ToString());
			}
		}
    }

    public override void StopCore()
    {
		StopThread();
	}

	/// <summary>
	/// Always stops a running thread first, so starting twice never leaves two receive loops, and a
	/// disabled channel ends up stopped.
	/// </summary>
	public override void StartCore()
	{
		StopThread();
		if (GetEnabled())
		{
			StartThread();
		}
	}
}
