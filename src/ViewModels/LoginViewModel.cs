/*
 * Backs the login screen, binding the Login and Password properties and exposing login and
 * settings commands. LoginCommand calls the authorization service inside the base class's busy
 * wrapper. On failure it shows an alert whose text is looked up from resources. On success it
 * reads the cabinet from the permission service, opens the matching dashboard and then closes
 * itself. The navigation and text services come from BaseViewModel.
 */
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.Units.Authorization.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using CabinetType = welbeTra.Core.Units.Permissions.Enums.Cabinet;
using welbeTra.Core.ViewModels.General;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.Common.Models;

namespace welbeTra.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IAuthorizationService _authorizationService;
        private readonly IPermissionService _permissionService;
        /// <summary>
        /// Created on the first read of LoginCommand, then reused.
        /// </summary>
        private MvxAsyncCommand _loginCommand;

        private string _login;

        private string _password;

        public override string Title => GetText("LoginTitle");

        public LoginViewModel(IAuthorizationService authorizationService, IPermissionService permissionService)
        {
            _authorizationService = authorizationService;
            _permissionService = permissionService;

            OpenSettingsCommand = new MvxAsyncCommand(async () => await NavigationService.Navigate<SettingsViewModel>());
        }

        public IMvxAsyncCommand OpenSettingsCommand { get; private set; }

        public IMvxAsyncCommand LoginCommand
        {
            get
            {
                // Caching through ??= means every binding that reads LoginCommand gets the same
                // command instance.
                return _loginCommand ?? (_loginCommand = new MvxAsyncCommand(async () =>
                {
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        // Login and Password are read when the command runs, so they hold whatever
                        // the bindings last set, which may be null.
                        TryResult<string> loginResult = await _authorizationService.Login(Login, Password);
                        if (!loginResult.OperationSucceeded)
                        {
                            // On failure, Result holds a resource key rather than user-facing
                            // text, and AsyncAlertFromResources turns it into the message.
                            await AsyncAlertFromResources(loginResult.Result);
                        }
                        else
                        {
                            // The cabinet is read only after a successful login, when the
                            // permission service reflects the user who just signed in.
                            switch (_permissionService.Cabinet)
                            {
                                case CabinetType.Administrator:
                                    await NavigationService.Navigate<AdministratorViewModel>();
                                    break;
                                case CabinetType.CallCenter:
                                    await NavigationService.Navigate<CallCenterDashboardViewModel>();
                                    break;
                                case CabinetType.Director:
                                    await NavigationService.Navigate<DirectorViewModel>();
                                    break;
                                case CabinetType.Nurse:
                                    await NavigationService.Navigate<TestRoomViewModel>();
                                    break;
                            }

                            // The login screen closes after the dashboard is opened. This happens
                            // even when no case matched, which can leave no screen shown.
                            await NavigationService.Close(this);
                        }
                    });
                }));
            }
        }

        public string Login
        {
            get => _login;
            // SetProperty stores the value and raises a change notification only when the new
            // value differs from the old one.
            set => SetProperty(ref _login, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }
    }
}
