/*
 * Collects an activation code and, when the command runs, submits it to the activation service
 * inside the busy-indicator server wrapper. A failed result raises an error alert, while a success
 * opens the login screen and closes this one.
 */
using welbeTra.Core.Units.Activation.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.ViewModels.General
{
    public class ActivationViewModel : BaseViewModel
    {
        private readonly IActivationService _activationService;
        private string _activationCode;
        private MvxAsyncCommand _activateCommand;

        public override string Title => GetText("ActivationTitle");

        public ActivationViewModel(IActivationService activationService)
        {
            _activationService = activationService;
        }

        public string ActivationCode
        {
            get { return _activationCode; }
            set { SetProperty(ref _activationCode, value); }
        }

        public IMvxAsyncCommand ActivateCommand
        {
            get
            {
                // Built lazily and cached, so every binding shares one command instance.
                return _activateCommand ?? (_activateCommand = new MvxAsyncCommand(async () =>
                {
                    await ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        var result = await _activationService.Activate(ActivationCode);
                        if (!result.OperationSucceeded)
                        {
                            // The failed result's Result value is passed to the resource-based
                            // alert, under the "ErrorTitle" title.
                            await AsyncAlertFromResources(result.Result, "ErrorTitle");
                        }
                        else
                        {
                            // Login is navigated to first, and only then is this view model
                            // closed.
                            await NavigationService.Navigate<LoginViewModel>();
                            await NavigationService.Close(this);
                        }
                    });
                }));
            }
        }
    }
}
