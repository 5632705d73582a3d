/*
 * Runs a data synchronization whenever the socket reports a connection and cancels it on any other
 * socket status. SynchronizeDevice reuses the current run while it is still going and starts a new
 * one otherwise. A run asks the permission service which data items to sync, starts all of their
 * sync tasks together, and retries only the failed items in further rounds until all of them
 * succeed or cancellation is seen. Each status change goes out through the internal notification
 * hub, and a run whose token source has been replaced leaves the status alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Network.WS.Enums;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Clinics.Services.Abstractions;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using welbeTra.Core.Units.Duties.Services.Abstractions;
using welbeTra.Core.Units.Materials.Services.Abstractions;
using welbeTra.Core.Units.OfflineData.Abstractions;
using welbeTra.Core.Units.OrderRefunds.Services.Abstractions;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Payments.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Regions.Services.Abstractions;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.Units.Users.Services.Abstractions;
using MvvmCross.Platform;


namespace welbeTra.Core.Common.Services
{
    internal class SynchronizeService : ISynchronizeService
    {
        /// <summary>
        /// The current sync run. It is null before the first run and after a disconnect, so the
        /// next SynchronizeDevice call begins a new run.
        /// </summary>
        private Task _syncTask;

        private readonly IProfileService _profileService;

        private readonly IPatientsSyncService _patientsSyncService;

        private readonly IOfflineSyncService _offlineSyncService;

        private readonly IDoctorsSyncService _doctorsSyncService;
        private readonly IClinicsSyncService _clinicsSyncService;
        private readonly IRegionsSyncService _regionsSyncService;
        private readonly ICitiesSyncService _citiesSyncService;
        private readonly ICompanySyncService _companySyncService;
        private readonly IDepartmentSyncService _departmentSyncService;
        private readonly IUsersSyncService _usersSyncService;
        private readonly IDiscountssSyncService _discountssSyncService;
        private readonly IServicesSyncService _servicesSyncService;
        private readonly IMaterialsSyncService _materialsSyncService;
        private readonly IServiceCategoriesSyncService _serviceCategoriesSyncService;
        private readonly IMaterialCategoriesSyncService _materialCategoriesSyncService;
        private readonly IPermissionService _permissionService;
        private readonly ICalloutSyncService _calloutSyncService;
        private readonly IOrderSyncService _orderSyncService;
        private readonly IOrderRefundsSyncService _orderRefundsSyncService;
        private readonly IDutiesSyncService _dutiesSyncService;
        private readonly IPaymentSyncService _paymentSyncService;
        private readonly IPrinovexLocationsService _prinovexLocationsService;
        private readonly IInternalNotificationHubService _internalNotificationHubService;
        private readonly IDepartmentServiceInfoSyncService _departmentServiceInfoSyncService;

        /// <summary>
        /// Source of the latest run's token. It is replaced for each new run, and a run compares
        /// its own token with it to tell whether it is still the current run.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        private SyncStatus _syncStatus;
        /// <summary>
        /// The setter has no equality check, so setting the status always notifies the internal
        /// hub, even when the value is unchanged.
        /// </summary>
        public SyncStatus SyncStatus
        {
            get => _syncStatus;
            private set
            {
                _syncStatus = value;
                _internalNotificationHubService.SyncChanged(value);
            }
        }

        public SynchronizeService(INotificationHubService notificationHub,
                                  IProfileService profileService,
                                  IPatientsSyncService patientsSyncService,
                                  IOfflineSyncService offlineSyncService,
                                  IDoctorsSyncService doctorsSyncService,
                                  IClinicsSyncService clinicsSyncService,
                                  IRegionsSyncService regionsSyncService,
                                  ICitiesSyncService citiesSyncService,
                                  ICompanySyncService companySyncService,
                                  IDepartmentSyncService departmentSyncService,
                                  IUsersSyncService usersSyncService,
                                  IDiscountssSyncService discountssSyncService,
                                  IServicesSyncService servicesSyncService,
                                  IMaterialsSyncService materialsSyncService,
                                  IServiceCategoriesSyncService serviceCategoriesSyncService,
                                  IMaterialCategoriesSyncService materialCategoriesSyncService,
                                  IPermissionService permissionService,
                                  ICalloutSyncService calloutSyncService,
                                  IOrderSyncService orderSyncService,
                                  IOrderRefundsSyncService orderRefundsSyncService,
                                  IDutiesSyncService dutiesSyncService,
                                  IPaymentSyncService paymentSyncService,
                                  IPrinovexLocationsService prinovexLocationsService,
                                  IInternalNotificationHubService internalNotificationHubService,
                                  IDepartmentServiceInfoSyncService departmentServiceInfoSyncService)
        {
            // The subscription is made at construction, so a socket connect can start a sync
            // before any explicit call to SynchronizeDevice.
            notificationHub.OnSocketChanged += OnSocketChanged;
            _profileService = profileService;
            _patientsSyncService = patientsSyncService;
            _offlineSyncService = offlineSyncService;
            _doctorsSyncService = doctorsSyncService;
            _clinicsSyncService = clinicsSyncService;
            _regionsSyncService = regionsSyncService;
            _citiesSyncService = citiesSyncService;
            _companySyncService = companySyncService;
            _departmentSyncService = departmentSyncService;
            _usersSyncService = usersSyncService;
            _discountssSyncService = discountssSyncService;
            _servicesSyncService = servicesSyncService;
            _materialsSyncService = materialsSyncService;
            _serviceCategoriesSyncService = serviceCategoriesSyncService;
            _materialCategoriesSyncService = materialCategoriesSyncService;
            _permissionService = permissionService;
            _calloutSyncService = calloutSyncService;
            _orderSyncService = orderSyncService;
            _orderRefundsSyncService = orderRefundsSyncService;
            _dutiesSyncService = dutiesSyncService;
            _paymentSyncService = paymentSyncService;
            _prinovexLocationsService = prinovexLocationsService;
            _internalNotificationHubService = internalNotificationHubService;
            _departmentServiceInfoSyncService = departmentServiceInfoSyncService;
        }

        #region -- Private helpers --

        private void OnSocketChanged(object sender, SocketStatus e)
        {
            // Only Connected starts a sync. Every other status cancels the current run.
            if (e == SocketStatus.Connected)
            {
                // The returned task is not awaited here. Failures are caught and reported inside
                // SyncInternalTask.
                SynchronizeDevice();
            }
            else
            {
                // Cancelling only stops further retry rounds. The sync calls already started do
                // not receive the token and keep running.
                _cancellationTokenSource?.Cancel(false);
                // Clearing the task lets a reconnect start a fresh run even while the cancelled
                // run is still finishing its current round.
                _syncTask = null;
            }
        }

        public Task SynchronizeDevice()
        {
            // A new run starts when no task exists or the last task has completed. Otherwise every
            // caller receives the same running task. For example, two calls in quick succession
            // both return one task.
            if (_syncTask?.IsCompleted ?? true)
            {
                _cancellationTokenSource = new CancellationTokenSource();
                _syncTask = SyncInternalTask(_cancellationTokenSource.Token);
            }
            return _syncTask;
        }

        private async Task SyncInternalTask(CancellationToken cancellationToken)
        {
            try
            {
                SyncStatus = SyncStatus.Syncing;
                // The permission service decides which data items this run covers.
                var success = await SyncData(_permissionService.SyncItems, cancellationToken);
                // A newer run owns the status once it has replaced this run's token source.
                if (cancellationToken != _cancellationTokenSource.Token)
                {
                    return;
                }
                // success is false only when a round ended with failures and cancellation had been
                // requested. So a run that is cancelled by a disconnect, whose source has not been
                // replaced, reports Error.
                if (success)
                {
                    SyncStatus = SyncStatus.Synced;
                }
                else
                {
                    SyncStatus = SyncStatus.Error;
                }
            }
            catch (Exception ex)
            {
                // Only the current run may set Error. An exception from a superseded run still
                // goes to the exception handler.
                if (cancellationToken == _cancellationTokenSource.Token)
                {
                    SyncStatus = SyncStatus.Error;
                }
                // The exception handler is looked up through the MvvmCross container at this point
                // and is not taken from the constructor.
                Mvx.Resolve<IExceptionHandlerService>().HandleExceptionWithoutNotify(ex);
            }
        }

        /// <summary>
        /// Each round runs all given items in parallel, collects the items whose task returned
        /// false, and calls SyncData again with just those. It returns true once a round has no
        /// failures, and false if cancellation is seen after a round that had failures.
        /// </summary>
        private async Task<bool> SyncData(IEnumerable<DataItem> items, CancellationToken cancellationToken)
        {
            var itemsToSync = new List<DataItem>();
            var taskSyncItems = new List<Task<bool>>();

            // Results are matched back to items by position, so an indexable list is needed. Any
            // other sequence is copied once, so it is enumerated only once.
            var tempSyncrItems = items as IList<DataItem> ?? items.ToList();
            foreach (var dataItem in tempSyncrItems)
            {
                taskSyncItems.Add(GetTaskToCompletion(dataItem));
            }

            // WhenAll returns results in task order, so runSync[i] belongs to tempSyncrItems[i].
            // If any sync task throws, this await rethrows and the exception reaches the catch in
            // SyncInternalTask.
            var runSync = await Task.WhenAll(taskSyncItems);

            // For example, items [Profile, Doctors, Cities] with results [true, false, true] leave
            // only Doctors for the next round.
            for (var index = 0; index < runSync.Length; index++)
            {
                if (!runSync[index])
                {
                    itemsToSync.Add(tempSyncrItems[index]);
                }
            }

            // An empty list of items also ends here, returning true on the first round.
            if (itemsToSync.Count == 0)
            {
                return true;
            }

            // Cancellation is checked only between rounds, so a round that has started always
            // finishes. Without cancellation, an item that keeps failing is retried in new rounds
            // with no delay and no limit.
            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }

            return await SyncData(itemsToSync, cancellationToken);
        }

        private Task<bool> GetTaskToCompletion(DataItem dataItem)
        {
            // Each item maps to one sync call, which starts as soon as this method runs and is not
            // given the cancellation token.
            switch (dataItem)
            {
                case DataItem.Profile:
                    return _profileService.SyncProfile();
                case DataItem.Patients:
                    return _patientsSyncService.SyncPatients();
                case DataItem.OfflineData:
                    return _offlineSyncService.SyncOfflineData();
                case DataItem.Doctors:
                    return _doctorsSyncService.SyncDoctors();
                case DataItem.Clinics:
                    return _clinicsSyncService.SyncClinics();
                case DataItem.Regions:
                    return _regionsSyncService.SyncRegions();
                case DataItem.Cities:
                    return _citiesSyncService.SyncCities();
                case DataItem.Companies:
                    return _companySyncService.SyncCompanies();
                case DataItem.Departments:
                    return _departmentSyncService.SyncDepartments();
                case DataItem.Users:
                    return _usersSyncService.SyncUsers();
                case DataItem.Discounts:
                    return _discountssSyncService.SyncDiscounts();
                case DataItem.Services:
                    return _servicesSyncService.SyncServices();
                case DataItem.DepartmentServiceInfo:
                    return _departmentServiceInfoSyncService.SyncDepartmentServiceInfo();
                case DataItem.Materials:
                    return _materialsSyncService.SyncMaterials();
                case DataItem.ServiceCategories:
                    return _serviceCategoriesSyncService.SyncServiceCategories();
                case DataItem.MaterialCategories:
                    return _materialCategoriesSyncService.SyncMaterialCategories();
                case DataItem.PrinovexLocations:
                    return _prinovexLocationsService.SyncPrinovexLocations();
                case DataItem.Callout:
                    return _calloutSyncService.SyncCallouts();
                case DataItem.Order:
                    return _orderSyncService.SyncOrders();
                case DataItem.OrderRefund:
                    return _orderRefundsSyncService.SyncOrderRefunds();
                case DataItem.Payment:
                    return _paymentSyncService.SyncPayments();
                case DataItem.Duty:
                    return _dutiesSyncService.SyncDuties();
                // Items with no matching case count as synced, so they never cause a retry.
                default:
                    return Task.FromResult(true);
            }
        }
        #endregion
    }
}
