/*
 * Tears down the signed-in session and local app state. The constructor subscribes to the
 * notification hub's auto-logout event, and the handler unsubscribes itself before choosing a
 * path. An InvalidActivation logout goes through ResetApp, which also drops the timeless token and
 * the cabinet; any other type goes straight to LogOut. LogOut clears the session token, profile
 * and stored credentials, then restarts the application. ClearAppData wipes the cabinet,
 * credentials, timeless token and database without restarting.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Units.Authorization.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Profile.Services;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Permissions.Enums;

namespace welbeTra.Core.Common.Services
{
    internal class LogOutService : ILogOutService
    {
        private readonly ITokenService _tokenService;
        private readonly IProfileService _profileService;
        private readonly IPlatformService _platformService;
        private readonly IInternalPermissionService _permissionService;
        private readonly ICredentialsStorageService _credentialsStorageService;
        private readonly ITimelessTokenService _timelessTokenService;
        private readonly INotificationHubService _notificationHubService;
        private readonly IDataCleanService _dataCleanService;

        public LogOutService(ITokenService tokenService, 
            IProfileService profileService,
            IPlatformService platformService,
            IInternalPermissionService permissionService,
            ICredentialsStorageService credentialsStorageService,
            ITimelessTokenService timelessTokenService,
            INotificationHubService notificationHubService,
            IDataCleanService dataCleanService)
        {
            _tokenService = tokenService;
            _profileService = profileService;
            _platformService = platformService;
            _permissionService = permissionService;
            _credentialsStorageService = credentialsStorageService;
            _timelessTokenService = timelessTokenService;
            _notificationHubService = notificationHubService;
            _dataCleanService = dataCleanService;
            // Subscribing here ties the handler to the hub's lifetime; it stays attached until the
            // first auto-logout arrives.
            _notificationHubService.OnAutoLogout += OnAutoLogout;
        }

        private void OnAutoLogout(object sender, LogoutType type)
        {
            // Unsubscribing first means this instance reacts to at most one auto-logout, so
            // further events raised during the restart cannot start a second teardown.
            _notificationHubService.OnAutoLogout -= OnAutoLogout;
            if (type == LogoutType.InvalidActivation)
            {
                ResetApp();
            } else 
                LogOut();
        }

        /// <summary>
        /// The restart is last, so session token, profile and credentials are all cleared before
        /// the process starts again.
        /// </summary>
        public void LogOut()
        {
            _tokenService.ResetSessionToken();
            _profileService.Logout();
            _credentialsStorageService.ResetCredentials();
            _platformService.RestartApplication();
        }

        /// <summary>
        /// ResetApp clears the timeless token and resets the cabinet to Default before calling
        /// LogOut, so both are gone before the restart.
        /// </summary>
        private void ResetApp()
        {
           _timelessTokenService.TimelessToken = null;
           _permissionService.SetCabinet(Cabinet.Default);
           LogOut();
        }

        /// <summary>
        /// ClearAppData leaves the session token and profile as they are and does not restart; the
        /// database cleanup is awaited last, after the synchronous resets.
        /// </summary>
        public async Task ClearAppData()
        {
            _permissionService.SetCabinet(Cabinet.Default);
            _credentialsStorageService.ResetCredentials();
            _timelessTokenService.TimelessToken = null;
            await _dataCleanService.CleanDB();
        }
    }
}
