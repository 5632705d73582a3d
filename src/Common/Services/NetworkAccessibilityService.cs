/*
 * Reports whether the device has internet access and tracks the last socket status. Socket changes
 * are forwarded to the internal notification hub.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Common.Network.WS.Enums;
using welbeTra.Core.PlatformAbstractions;

namespace welbeTra.Core.Common.Services
{
    public class NetworkAccessibilityService: INetworkAccessibilityService
    {
        private readonly IInternalNotificationHubService _internalNotificationHubService;
        private readonly INetworkManagerService _networkManagerService;

        public NetworkAccessibilityService(
            IInternalNotificationHubService internalNotificationHubService,
            INetworkManagerService networkManagerService)
        {
            _internalNotificationHubService = internalNotificationHubService;
            _networkManagerService = networkManagerService;
        }

        /// <summary>
        /// HasAccess is worked out on every read from the network manager's current status and is
        /// not cached here.
        /// </summary>
        public bool HasAccess => _networkManagerService.InternetConnectionStatus == InternetConnectionStatus.InternetConnected;
        public SocketStatus SocketStatus { get; private set; }

        public void ChangeNetworkStatus(SocketStatus status)
        {
            // A repeated status is ignored, so hub subscribers hear only real transitions.
            // SocketStatus starts at its enum default, so a first call with that value raises
            // nothing.
            if (SocketStatus == status)
                return;

            SocketStatus = status;
            _internalNotificationHubService.SocketChanged(status);
        }
    }
}
