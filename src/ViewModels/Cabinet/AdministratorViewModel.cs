/*
 * Logs in the application token and, when login succeeds, synchronizes the device, all in the
 * background while the administrator cabinet screen initializes. Initialize starts this work and
 * then runs the shared base setup at once, without waiting for the login or sync to finish.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.PlatformAbstractions;
using MvvmCross.Platform;
using System.Threading.Tasks;

namespace welbeTra.Core.ViewModels.Cabinet
{
    public class AdministratorViewModel : BaseCabinetViewModel
    {
        private readonly ISynchronizeService _synchronizeService;

        public AdministratorViewModel(ISynchronizeService synchronizeService, INotificationHubService notificationHubService, IPlatformService platformService, INetworkAccessibilityService networkAccessibilityService) : base(notificationHubService, platformService, networkAccessibilityService)
        {
            _synchronizeService = synchronizeService;
        }

        public override async Task Initialize()
        {
            // InitData is not awaited, so base.Initialize runs while the login and sync are still
            // pending.
            InitData();

            await base.Initialize();
        }

        private async void InitData()
        {
            // Task.Run moves the wrapped server work onto the thread pool, so the caller is not
            // blocked.
            await Task.Run(() =>
            {
                ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    // Login runs first; its result gates the sync, so a failed login skips device
                    // synchronization.
                    var res = await Mvx.Resolve<IApplicationTokenCoreService>().Login().ConfigureAwait(false);
                    if (res)
                    {
                        await _synchronizeService.SynchronizeDevice();
                    }
                });
            });
        }
    }
}
