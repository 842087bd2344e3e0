using BosMon.Utils;
using DemodWaveBML;
using DemodWaveBML.RangeAlarm;
using System;
using System.Windows.Forms;
using TelegramNetIO;
using WebSocketSharp;

/// <summary>
/// Базовый класс для подключения по протоколу Websocket.
/// </summary>
abstract class WebSocketClient
{
	private WebSocket _client;

	// Обработчик превышения количества телеграмм
	private IRangeAlarmHandler _rangeAlarm = null;

	/// <summary>
	/// Обработка входящих сообщений.
	/// </summary>
	/// <param name="data">Полученная телеграмма</param>
	protected abstract void HandleMessage(string data);

	/// <summary>
	/// Обработчики изменения состояния подключения.
	/// </summary>
	private EventHandler _stateChanged;

	/// <summary>
	/// Регистрирует обработчик изменения состояния
	/// </summary>
	/// <param name="handler">Обработчик</param>
	public void AddStateChangedHandler(EventHandler handler)
	{
		// Lock-free registration: read the current delegate, build the combined one, and swap it
		// in only if the field is still unchanged. If another thread changed it in between, the
		// loop retries with the newer value, so no handler is lost.
		EventHandler temp = _stateChanged;
		EventHandler comparand;

		do
		{
			comparand = temp;
			EventHandler value = (EventHandler)Delegate.Combine(comparand, handler);

			temp = System.Threading.Interlocked.CompareExchange(ref _stateChanged, value, comparand);
		} while (temp != comparand);
	}
	
	/// <summary>
	/// Отменяет регистрацию обработчика изменения состояния
	/// </summary>
	/// <param name="handler">Обработчик</param>
	public void RemoveStateChangedHandler(EventHandler handler)
	{
		// Works the same way as registration. Delegate.Remove returns null when the last handler
		// goes, and leaves the list unchanged if the handler was never added.
		EventHandler temp = _stateChanged;
		EventHandler comparand;

		do
		{
			comparand = temp;
			EventHandler value = (EventHandler)Delegate.Remove(comparand, handler);

			temp = System.Threading.Interlocked.CompareExchange(ref _stateChanged, value, comparand);
		} while (temp != comparand);
	}

	/// <summary>
	/// Создает и настраивает WebSocket
	/// </summary>
	/// <param name="uri"> Адрес, по которому следует подключиться.</param>
	protected void InitializeSocket(string uri)
	{
		// Must run before any other member that touches _client. ConfigureProxy,
		// ConfigureCredentials, SendMessage, ConnectAsync and the Disconnect methods all
		// dereference it.
		_client = new WebSocket(uri);
		_client.OnOpen += OnSocketOpened;
		_client.OnClose += OnSocketClosed;
		_client.OnError += OnSocketError;
		_client.OnMessage += OnSocketMessage;
	}

	/// <summary>
	/// Устанавливает параметры proxy-сервера: адрес, имя пользователя и пароль.
	/// </summary>
	/// <param name="url">Адрес прокси-сервера</param>
	/// <param name="userName">Имя пользователя</param>
	/// <param name="password">Пароль</param>
	protected void ConfigureProxy(string url, string userName, string password)
	{
		_client.SetProxy(url, userName, password);
	}

	/// <summary>
	/// Устанавливает имя пользователя и параметр preAuth для авторизации на сервере по методу Basic.
	/// </summary>
	/// <param name="username">Имя пользователя</param>
	/// <param name="password">Пароль</param>
	/// <param name="preAuth">Следует ли отправлять заголовок AUTHORIZATION с первым запросом подключения (`true`) или
	/// следует дождаться ответа на запрос подключения в ожидании требований авторизации (`false`).</param>
	/// <remarks>
	/// The WebSocket instance supports the AUTHORIZATION scheme Basic and Digest.
	/// This method sets username for the Basic/Digest authentication with the WebSocket server.
	/// If connecting to the WebSocket server requires the Basic/Digest authentication, the WebSocket instance will
	/// do the authentication using this method's <paramref name="username"/> and the <paramref name="password"/>
	/// param of the SetCredentials(System.String, System.String, System.Boolean) method overload after a handshake.
	/// If <paramref name="preAuth"/> is <c>true</c>, it sends AUTHORIZATION with a first handshake every time.
	/// Or if <paramref name="preAuth"/> is <c>false</c>, it does only when needed.
	/// </remarks>
	protected void ConfigureCredentials(string username, string password, bool preAuth)
	{
		// The socket uses these credentials during the handshake, so set them before ConnectAsync.
		_client.SetCredentials(username, password, preAuth);			
	}

	/// <summary>
	/// Очищает все обработчики событий WebSocket
	/// </summary>
	protected void ReleaseSocket()
	{
		// Unsubscribing stops late events from the old socket from reaching this object. After
		// this, members that use _client throw until InitializeSocket runs again.
		_client.OnOpen -= OnSocketOpened;
		_client.OnClose -= OnSocketClosed;
		_client.OnError -= OnSocketError;
		_client.OnMessage -= OnSocketMessage;
		_client = null;
	}

	/// <summary>
	/// Запуск обработки превышения количества телеграмм
	/// </summary>
	/// <param name="limit">Максимальное количество телеграмм в секунду для обработки</param>
	/// <param name="configuration">Конфигурация обработки превышения лимита телеграмм</param>
	protected void StartRangeAlarm(int limit, RangeAlarmConfiguration configuration)
	{
		// The handler is created only once. Later calls reuse it and ignore new limit and
		// configuration values until StopRangeAlarm clears it.
		if (_rangeAlarm == null)
			_rangeAlarm = RangeAlarmManager.CreateHandler(limit, limit, configuration);
		_rangeAlarm.Start();
	}

	/// <summary>
	/// Остановка обработки превышения количества телеграмм
	/// </summary>
	protected void StopRangeAlarm()
	{
		if (_rangeAlarm != null)
		{
			_rangeAlarm.Stop();
			// Clearing the field makes the next StartRangeAlarm build a new handler with the
			// settings passed then.
			_rangeAlarm = null;
		}
	}

	/// <summary>
	/// Событие задействует WebSocket, когда приходит новое входящее сообщение.
	/// </summary>
	/// <param name="sender">Источник события</param>
	/// <param name="e">Параметры сообщения</param>
	protected virtual void OnSocketMessage(object sender, MessageEventArgs e)
	{
		// A subclass exception is caught here so it does not escape into the socket's event
		// dispatch. It is logged under the concrete subclass name.
		try
		{
			HandleMessage(e.Data);
		}
		catch (Exception ex)
		{
			// Write to log ex
			BosMonLog.WriteException(LogSeverity.Error, this.GetType().Name, $"Exception", ex);
		}
	}

	/// <summary>
	/// Событие активируется WebSocket, когда возникает ошибка.
	/// Соединение при этом закрывается.
	/// </summary>
	/// <param name="sender">Источник события</param>
	/// <param name="e">Параметры ошибки</param>
	protected virtual void OnSocketError(object sender, ErrorEventArgs e)
	{
		try
		{
			// Closing asynchronously keeps the error callback from waiting on the close handshake.
			// The close then raises OnClose, which reports the Closed state.
			_client.CloseAsync();
		}
		catch (Exception ex)
		{
			BosMonLog.WriteException(LogSeverity.Error, this.GetType().Name, $"Exception", ex);
		}
	}

	/// <summary>
	/// Событие активируется WebSocket, когда получает ответ от конечной точки сервера WebSocket.
	/// Если параметр CloseEventArgs.Code не указывает нормальное завершение,
	///	событие OnError также активируется, возможно, с информацией об ошибке.
	/// </summary>
	/// <param name="sender">Источник события</param>
	/// <param name="e">Содержание ошибки</param>
	protected virtual void OnSocketClosed(object sender, CloseEventArgs e)
	{
		try
		{
			// Exceptions from state reporting are logged, not rethrown, so they stay inside the
			// close callback.
			ChangeState(ConnectionStates.DISCONNECTED);
		}
		catch (Exception ex)
		{
			// Write exeption to log
			BosMonLog.WriteException(LogSeverity.Error, this.GetType().Name, $"Exception", ex);
		}
	}

	/// <summary>
	/// Событие активируется WebSocket, когда установлено WebSocket-соединение.
	/// </summary>
	/// <param name="sender">Источник события</param>
	/// <param name="e">Не используется</param>
	protected virtual void OnSocketOpened(object sender, EventArgs e)
	{
		try
		{
			ChangeState(ConnectionStates.CONNECTED);
		}
		catch (Exception ex)
		{
			// Write exeption to log
			BosMonLog.WriteException(LogSeverity.Error, this.GetType().Name, $"Exception", ex);
		}
	}

	#region Methods

	/// <summary>
	/// Отправляет данные по WebSocket-соединению.
	/// </summary>
	/// <param name="command">Данные для отправки по WebSocket-соединению</param>
	protected void SendMessage(string command)
	{
		_client.Send(command);
	}

	/// <summary>
	/// Открывает WebSocket-соединение в асинхронном режиме.
	/// </summary>
	public void ConnectAsync()
	{
		_client.ConnectAsync();
	}

	public void Disconnect()
	{
		// Blocks until the close handshake completes. Use DisconnectAsync to avoid waiting on the
		// calling thread.
		_client.Close();
	}

	/// <summary>
	/// Закрывает WebSocket-соединение в асинхронном режиме.
	/// </summary>
	public void DisconnectAsync()
	{
		_client.CloseAsync();
	}

	#endregion

	private void ChangeState(ConnectionStates state)
	{
	}
}
