/*
 * Pulls department changes from the server in pages and stores them locally. It starts from the
 * newest LastUpdated already in the Departments table, writes each page's departments, and
 * replaces their city links. It then tells listeners about the changed departments, using views
 * read back from the cache, and moves on to the next page. Paging stops once a page comes back
 * shorter than the page size. Any exception, including one from a later page, is passed to the
 * exception handler and reported as false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Departments.API.Abstractions;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Departments.Mappers;
using welbeTra.Core.Units.Departments.Services.Abstractions;

namespace welbeTra.Core.Units.Departments.Services.Implementations
{
    internal class DepartmentSyncService : IDepartmentSyncService
    {
        private readonly IDataContextService _dataContextService;
        private readonly IDepartmentsApiService _departmentsApiService;
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IInternalNotificationHubService _notificationHubService;
        private readonly IDepartmentCacheService _departmentCacheService;

        public DepartmentSyncService(IDataContextService dataContextService, IDepartmentsApiService departmentsApiService,
            ISyncDataContextService syncDataContextService, IInternalNotificationHubService notificationHubService, IDepartmentCacheService departmentCacheService)
        {
            _dataContextService = dataContextService;
            _departmentsApiService = departmentsApiService;
            _syncDataContextService = syncDataContextService;
            _notificationHubService = notificationHubService;
            _departmentCacheService = departmentCacheService;
        }

        /// <summary>
        /// Returns true when every page was stored, and false if the API reports a failure or
        /// anything throws.
        /// </summary>
        public async Task<bool> SyncDepartments()
        {
            try
            {
                var from = await _dataContextService.DepartmentsRepository.ExecuteScalarAsync<long>(GetDepartmentsMaxUpdatedString);

                return await SyncRecursiveDepartments(from);
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IExceptionHandlerService>().HandleException(ex);
                return false;
            }
        }

        /// <summary>
        /// Pages that were written before a failed request stay saved, and listeners have already
        /// been told about them, even though the result is false.
        /// </summary>
        private async Task<bool> SyncRecursiveDepartments(long from)
        {
            var departmentsFromApi = await _departmentsApiService.GetUpdatedDepartments(from).ConfigureAwait(false);
            if (!departmentsFromApi.OperationSucceeded)
                return false;

            var departments = departmentsFromApi.Result.Departments;
            await _syncDataContextService.DepartmentEntitySyncService.InsertOrUpdate(departments.ToEntities()).ConfigureAwait(false);

            // Removing the existing city links of every department on this page before inserting
            // means a city dropped on the server does not linger locally, so this delete must come
            // before the insert below.
            await
                _syncDataContextService.DepartmentCitiesEntitySyncService.Delete(departments.Select(x => x.Id).ToList())
                    .ConfigureAwait(false);
            await
                _syncDataContextService.DepartmentCitiesEntitySyncService.InsertOrUpdate(
                    departments.SelectMany(x => x.CityIds.ToEntities(x.Id)).ToList()).ConfigureAwait(false);

            // Views are read after the writes so that the notification carries the stored state of
            // exactly this page's departments.
            var departmentViews =
                await _departmentCacheService.GetDepartmentViewsByIds(departments.Select(x => x.Id).ToList());
            _notificationHubService.DepartmentsChanged(departmentViews);

            // A short page is the last one: with a page size of 50, a page of 49 ends the sync. An
            // empty page also ends here, after an empty notification has gone out.
            if (departments.Count() < AppSettings.DefaultPageSize)
                return true;

            // The next page starts from this page's newest LastUpdated, e.g. a page ending at 500
            // requests the changes made after 500.
            return await SyncRecursiveDepartments(departments.Max(x => x.LastUpdated));
        }

        /// <summary>
        /// IFNULL turns an empty table into 0, so the first sync asks for every change made after
        /// 0.
        /// </summary>
        private const string GetDepartmentsMaxUpdatedString =
            "SELECT IFNULL(MAX(LastUpdated), 0) FROM Departments";
    }
}
