/*
 * Keeps one WebSocketSharp connection open on demand and passes each incoming text message to the
 * message broker. It reconnects when connectivity returns, after any successful REST response, and
 * when the socket closes unexpectedly. OpenAsync and CloseAsync share a one-slot semaphore, so
 * only one connect or close runs at a time. OpenAsync refreshes a missing or invalid JWT, sets it
 * as a cookie and connects, reporting each stage as a socket status. The Disconnecting status set
 * by CloseAsync is what stops OnClose from reopening.
 */
namespace welbeTra.Core.Common.Network.WS.Services
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using WebSocketSharp;
    using Abstractions;
    using Extensions;
    using Core.Common.Abstractions;
    using Core.Common.Enums;
    using Core.Common.Network.Rest.Abstractions;
    using Core.Common.Network.WS.Enums;
    using PlatformAbstractions;
    using Settings;

    internal sealed class SocketAdapterService : ISocketAdapterService, IDisposable
    {
        private readonly ILoggerService _loggerService;

        private readonly ITokenService _tokenService;

        private readonly IMessageBrokerService _messageBroker;
        private readonly INetworkAccessibilityService _networkAccessibilityService;
        private readonly INetworkManagerService _networkManagerService;
        private readonly INotificationHubService _notificationHubService;

        public string SocketVersion { get; } = "1";

        /// <summary>
        /// One permit, so OpenAsync and CloseAsync run strictly one after another; a caller
        /// arriving mid-connect waits, then usually finds the socket open.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Static, so every instance of this class shares the field; each constructor call replaces
        /// it with a new socket.
        /// </summary>
        private static WebSocket _webSocket;

        public SocketAdapterService(ITokenService tokenService, ILoggerService iLoggerService,
            IMessageBrokerService messageBroker, INetworkAccessibilityService networkAccessibilityService,
            INetworkManagerService networkManagerService, INotificationHubService notificationHubService)
        {
            _tokenService = tokenService;
            _loggerService = iLoggerService;
            _messageBroker = messageBroker;
            _networkAccessibilityService = networkAccessibilityService;
            _networkManagerService = networkManagerService;
            _notificationHubService = notificationHubService;
            // Seeded here so OpenAsync can refuse to connect before the first connectivity-change
            // event arrives.
            InternetConnectionStatus = _networkManagerService.InternetConnectionStatus;

            _webSocket = new WebSocket(SettingUriData.WebSocketUri);
            _webSocket.OnMessage += OnMessageReceived;
            _webSocket.OnError += OnError;
            _webSocket.OnClose += OnClose;

            _networkManagerService.OnConnectivityChanged
                += ConnectivityChanged;
            _notificationHubService.OnSuccessfullRestResponse += TryReconnect;
        }

        /// <summary>
        /// Fires on every successful REST response; the IsOpened check skips the semaphore wait
        /// when already connected.
        /// </summary>
        private async void TryReconnect(object sender, EventArgs e)
        {
            if (!IsOpened)
            {
                await OpenAsync();
            }
        }

        private async void ConnectivityChanged(object sender, InternetConnectionStatus status)
        {
            // Stored before opening because OpenAsync reads this property to decide whether to
            // refuse.
            InternetConnectionStatus = status;
            if (InternetConnectionStatus == InternetConnectionStatus.InternetConnected)
            {
                await OpenAsync();
            }
            else
            {
                await CloseAsync();
            }
        }

        private InternetConnectionStatus InternetConnectionStatus { get; set; }

        public bool IsOpened => _webSocket.ReadyState == WebSocketState.Open;

        public async Task<bool> SendMessageAsync(string message)
        {
            // OpenAsync returns true at once when already open, so this only connects when needed;
            // offline or on token failure the message is never sent.
            var openSucceeded = await OpenAsync()
                .ConfigureAwait(false);
            if (!openSucceeded)
            {
                return false;
            }
            var sendSucceeded = await _webSocket.SendAsync(message)
                .ConfigureAwait(false);
            return sendSucceeded;
        }

        private async void OnClose(object sender, CloseEventArgs e)
        {
            // CloseAsync sets Disconnecting before closing, so its own close is not undone here;
            // any other close, such as a server drop, triggers a reopen.
            if (_networkAccessibilityService.SocketStatus != SocketStatus.Disconnecting)
            {
                await OpenAsync()
                    .ConfigureAwait(false);
            }
        }

        private void OnError(object sender, ErrorEventArgs e)
        {
            // Only reports the status; this handler does not reconnect by itself.
            _networkAccessibilityService.ChangeNetworkStatus(SocketStatus.Disconnected);
        }

        private void OnMessageReceived(object sender, MessageEventArgs e)
        {
            NotifyObservers(e.Data);
        }

        public async Task<bool> OpenAsync()
        {
            await _blocker.WaitAsync()
                .ConfigureAwait(false);

            try
            {
                // Only the Disconnected value refuses; any other connection status lets the
                // attempt proceed.
                if (InternetConnectionStatus == InternetConnectionStatus.Disconnected)
                {
                    _networkAccessibilityService.ChangeNetworkStatus(SocketStatus.Disconnected);
                    return false;
                }

                // Already open means nothing to do, and the method falls through to return true.
                if (!IsOpened)
                {
                    _networkAccessibilityService.ChangeNetworkStatus(SocketStatus.Connecting);

                    // The null check comes first so IsValid is never read on a missing token.
                    if (_tokenService.JWToken == null || !_tokenService.JWToken.IsValid)
                    {
                        var result = await _tokenService.RefreshToken()
                            .ConfigureAwait(false);
                        if (!result.OperationSucceeded)
                        {
                            _networkAccessibilityService.ChangeNetworkStatus(SocketStatus.Disconnected);
                            return false;
                        }
                    }

                    // The token travels as a cookie whose name comes from settings, so it must be
                    // set before each connect.
                    _webSocket.SetCookie(new WebSocketSharp.Net.Cookie(SettingUriData.SecureHeader,
                        _tokenService.JWToken.Token));

                    var connectSucceeded = await _webSocket.ConnectTaskAsync();
                    if (!connectSucceeded)
                    {
                        // A failed connect returns false rather than throwing, leaving retries to
                        // the event handlers or the next send.
                        _networkAccessibilityService.ChangeNetworkStatus(SocketStatus.Disconnected);
                        return false;
                    }

                    _networkAccessibilityService.ChangeNetworkStatus(SocketStatus.Connected);
                }
            }
            catch (Exception ex)
            {
                _loggerService.LogException(ex);
                _networkAccessibilityService.ChangeNetworkStatus(SocketStatus.Disconnected);
                return false;
            }
            finally
            {
                // Released in finally so early returns and exceptions still free the slot;
                // otherwise every later open or close would wait forever.
                _blocker.Release();
            }
            return true;
        }

        public async Task CloseAsync()
        {
            await _blocker.WaitAsync();

            try
            {
                // Closing a socket that is not open is a no-op, though the semaphore is still
                // taken and released.
                if (IsOpened)
                {
                    // Must be set before CloseTaskAsync so OnClose sees Disconnecting and does not
                    // reopen.
                    _networkAccessibilityService.ChangeNetworkStatus(SocketStatus.Disconnecting);
                    await _webSocket.CloseTaskAsync()
                        .ConfigureAwait(false);
                    _networkAccessibilityService.ChangeNetworkStatus(SocketStatus.Disconnected);
                }
            }
            catch (Exception ex)
            {
                _loggerService.LogException(ex);
                _networkAccessibilityService.ChangeNetworkStatus(SocketStatus.Disconnected);
            }
            finally
            {
                _blocker.Release();
            }
        }

        private void NotifyObservers(string message)
        {
            // The raw text goes to the broker unchanged; parsing is left to it.
            _messageBroker.ProcessMessage(message);
        }

        /// <summary>
        /// Reverses the constructor's five subscriptions; the socket itself is not closed here.
        /// </summary>
        public void Dispose()
        {
            _networkManagerService.OnConnectivityChanged -=
                ConnectivityChanged;
            _notificationHubService.OnSuccessfullRestResponse -= TryReconnect;
            _webSocket.OnMessage -= OnMessageReceived;
            _webSocket.OnError -= OnError;
            _webSocket.OnClose -= OnClose;
        }
    }
}
