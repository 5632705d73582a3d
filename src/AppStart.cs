/*
 * Chooses the first screen at launch from the stored access state. Without a timeless token or a
 * cabinet, it clears app data and opens activation. Without credentials, it opens login. Otherwise
 * it opens the dashboard that matches the user's cabinet. The three dependencies come from the
 * container when App constructs this object.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.ViewModels;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.ViewModels.General;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace welbeTra.Core
{
    public class AppStart : IMvxAppStart
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IApplicationAccessService _applicationAccessService;
        private readonly IPermissionService _permissionService;

        public AppStart(IApplicationAccessService applicationAccessService, IMvxNavigationService navigationService, IPermissionService permissionService)
        {
            _applicationAccessService = applicationAccessService;
            _navigationService = navigationService;
            _permissionService = permissionService;
        }

        /// <summary>
        /// Because the method is async void, the caller regains control at the first await and
        /// cannot await the navigation or catch its exceptions.
        /// </summary>
        public async void Start(object hint = null)
        {
            // If either the token or the cabinet is missing, the device counts as not activated.
            // ClearAppData is awaited before navigating, so the activation screen starts from
            // cleared data.
            if (!_applicationAccessService.HasTimelessToken || !_applicationAccessService.HasCabinet)
            {
                await _applicationAccessService.ClearAppData();
                await _navigationService.Navigate<ActivationViewModel>();
            }
            else if (!_applicationAccessService.HasCredentials)
            {
                await _navigationService.Navigate<LoginViewModel>();
            }
            else
            {
                // A cabinet value outside these four cases leaves the app with no navigation at
                // all. LoginViewModel uses the same mapping, so the two switches must be kept in
                // step.
                switch (_permissionService.Cabinet)
                {
                    case Cabinet.Administrator:
                        await _navigationService.Navigate<AdministratorViewModel>(); break;
                    case Cabinet.CallCenter:
                        await _navigationService.Navigate<CallCenterDashboardViewModel>(); break;
                    case Cabinet.Director:
                        await _navigationService.Navigate<DirectorViewModel>(); break;
                    case Cabinet.Nurse:
                        await _navigationService.Navigate<TestRoomViewModel>(); break;
                }
            }
        }
    }
}
