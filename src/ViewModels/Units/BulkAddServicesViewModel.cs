/*
 * Takes a comma-separated list of service names typed by the user and looks them all up in one
 * call to the injected cache service. After the user confirms how many were found, it closes the
 * view and passes the services back as a ViewModelResult. Blank input, or a lookup that returns
 * null or nothing, shows an alert and leaves the view open.
 */
using System.Linq;
using welbeTra.Core.Units.Services.Services.Abstractions;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.ViewModels.Abstract;

namespace welbeTra.Core.ViewModels.Units
{
    public class BulkAddServicesViewModel : BaseViewModel
    {
        private readonly IServiceCacheService _serviceCacheService;
        public BulkAddServicesViewModel(IServiceCacheService serviceCacheService)
        {
            _serviceCacheService = serviceCacheService;
        }

        private string _servicesText;
        public string ServicesText
        {
            get { return _servicesText; }
            set { SetProperty(ref _servicesText, value); }
        }
        
        private IMvxAsyncCommand _addServicesCommand;
        public IMvxAsyncCommand AddServicesCommand
        {
            get
            {
                // The command is created on first access and reused, so bindings always get the
                // same instance.
                return _addServicesCommand ?? (_addServicesCommand = new MvxAsyncCommand(async () =>
                {
                    if (string.IsNullOrWhiteSpace(ServicesText))
                    {
                        await AsyncAlertFromResources("Services string empty");
                        return;
                    }

                    // Each entry is trimmed, so "a, b ,c" becomes "a", "b" and "c". An input like
                    // "a,,b" sends an empty name along as well.
                    var serviceNames = ServicesText.Split(',').Select(p => p.Trim()).ToList();
                    var services = await _serviceCacheService.BulkGetServices(serviceNames);
                    if (services == null || services.Count == 0)
                    {
                        await AsyncAlertFromResources("Services not found");
                        return;
                    }

                    // If the user declines, the view stays open with its text unchanged.
                    var yes = await UserInteractionService.ConfirmAsync($"{services.Count} founed. Add?");
                    if (yes)
                    {
                        await NavigationService.Close(this, new ViewModelResult(services));
                    }
                }));
            }
        }
    }
}
