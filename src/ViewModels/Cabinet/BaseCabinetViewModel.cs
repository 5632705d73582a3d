/*
 * Base for cabinet view models, holding the app version text and the live socket and sync statuses
 * for UI binding. The constructor subscribes to the notification hub so that each status change it
 * reports is pushed straight into the bound properties. Initialize then seeds the socket status
 * from the network service and builds the version text. OnDestroy detaches both handlers, so
 * subscription and unsubscription must stay paired.
 */
using System;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Network.WS.Enums;
using MvvmCross.Platform;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.PlatformAbstractions;

namespace welbeTra.Core.ViewModels.Cabinet
{
    public class BaseCabinetViewModel : BaseViewModel
    {
        private readonly INotificationHubService _notificationHubService;
        private readonly IPlatformService _platformService;
        private readonly INetworkAccessibilityService _networkAccessibilityService;

        private string _versionString;
        public string VersionString
        {
            get => _versionString;
            // SetProperty stores the value and raises change notification so bound views refresh.
            set => SetProperty(ref _versionString, value);
        }

        private SocketStatus _socketStatus;
        /// <summary>
        /// UI Bind
        /// </summary>
        public SocketStatus SocketStatus
        {
            get => _socketStatus;
            set => SetProperty(ref _socketStatus, value);
        }

        /// <summary>
        /// No initial value is read, so this stays at the enum default until the hub first raises
        /// OnSyncChanged.
        /// </summary>
        private SyncStatus _syncStatus;
        /// <summary>
        /// UI Bind
        /// </summary>
        public SyncStatus SyncStatus
        {
            get => _syncStatus;
            set => SetProperty(ref _syncStatus, value);
        }

        public BaseCabinetViewModel(INotificationHubService notificationHubService, IPlatformService platformService, INetworkAccessibilityService networkAccessibilityService)
        {
            _notificationHubService = notificationHubService;
            _platformService = platformService;
            _networkAccessibilityService = networkAccessibilityService;
            // Subscribing here, before Initialize, means status changes raised during startup are
            // not missed.
            _notificationHubService.OnSocketChanged += SocketChanged;
            _notificationHubService.OnSyncChanged += SyncChanged;
        }

        public override async Task Initialize()
        {
            // Reads the current socket status so the binding reflects the real state without
            // waiting for a change event.
            SocketStatus = _networkAccessibilityService.SocketStatus;
            VersionString = $"Version {_platformService.Version}";
        }

        /// <summary>
        /// Virtual so derived cabinets can react to sync changes; an override must call this base
        /// method or SyncStatus stops updating.
        /// </summary>
        protected virtual void SyncChanged(object sender, SyncStatus syncStatus)
        {
            SyncStatus = syncStatus;
        }

        private void SocketChanged(object sender, SocketStatus socketStatus)
        {
            SocketStatus = socketStatus;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Detaching stops the hub from keeping this view model alive and updating it after
            // destruction.
            _notificationHubService.OnSocketChanged -= SocketChanged;
            _notificationHubService.OnSyncChanged -= SyncChanged;
        }
    }
}
