/*
 * Pulls changed users from the users API page by page and mirrors them into the local store, then
 * starts the work schedule sync. SyncUsers reads the newest LastUpdated already stored and hands
 * it to SyncRecursiveUsers. That method writes each page's users, service zones, profiles,
 * addresses and department links through the sync data context. It then recurses from the page's
 * highest LastUpdated for as long as pages come back full. Any exception raised along the way is
 * passed to the exception handler service, and the sync returns false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Users.API.Abstractions;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Mappers;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Units.WorkSchedules.Services.Abstractions;
using MvvmCross.Platform;

namespace welbeTra.Core.Units.Users.Services.Implementation
{
    internal class UsersSyncService : IUsersSyncService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IUsersApiService _usersApiService;
        private readonly IDataContextService _dataContextService;
        private readonly IWorkScheduleSyncService _workScheduleSyncService;

        public UsersSyncService(
            ISyncDataContextService syncDataContextService,
            IUsersApiService usersApiService,
            IDataContextService dataContextService,
            IWorkScheduleSyncService workScheduleSyncService)
        {
            _syncDataContextService = syncDataContextService;
            _usersApiService = usersApiService;
            _dataContextService = dataContextService;
            _workScheduleSyncService = workScheduleSyncService;
        }

        public async Task<bool> SyncUsers()
        {
            try
            {
                // When the Users table is empty, MAX yields null and IFNULL turns it into 0, so
                // the first request asks from 0.
                var lastUpdated = await _dataContextService
                    .UsersRepository
                    .ExecuteScalarAsync<long>("SELECT IFNULL(MAX(LastUpdated), 0) FROM Users");

                var from = lastUpdated;
                var syncUsers = await SyncRecursiveUsers(from);
                if (!syncUsers)
                {
                    return false;
                }

                // Work schedules are synced only after every user page has succeeded; a failed
                // user sync returns false before this call.
                var syncWorkSchedules = await _workScheduleSyncService.SyncWorkSchedules();
                if (!syncWorkSchedules)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                // The handler is resolved from the MvvmCross container at the moment of failure
                // rather than injected through the constructor.
                Mvx.Resolve<IExceptionHandlerService>().HandleExceptionWithoutNotify(e);
                return false;
            }
        }

        private async Task<bool> SyncRecursiveUsers(long from)
        {
            var users = await _usersApiService
                                .GetUsers(from)
                        .ConfigureAwait(false);

            // A failed API call stops this page and every later one, but pages written earlier
            // stay in the database.
            if (!users.OperationSucceeded)
            {
                return false;
            }

            var result = users.Result.Users;

            // A null user list counts as success, with nothing left to fetch.
            if (result == null)
            {
                return true;
            }

            await _syncDataContextService
                  .UsersEntitySyncService
                  .InsertOrUpdate(result.ToEntities())
            .ConfigureAwait(false);

            #region ServiceZones

            var serviceZones = result
                .Where(x => x.ServiceZone != null)
                .Select(x => x.ServiceZone.ToEntity(x.Id))
                .ToList();

            // Delete is called with every user id on the page, including users whose zone is now
            // null, and it runs before the new zones are inserted.
            await _syncDataContextService
                .ServiceZoneEntitySyncService
                .Delete(result.Select(x => x.Id).ToList())
                .ConfigureAwait(false);

            await _syncDataContextService
                .ServiceZoneEntitySyncService
                .InsertOrUpdate(serviceZones)
                .ConfigureAwait(false);

            #endregion

            #region UserProfiles

            // Unlike zones, addresses and departments, profiles get no Delete call here; users
            // whose profile is null are simply skipped.
            await _syncDataContextService
                .UserProfilesEntitySyncService
                .InsertOrUpdate(result
                                    .Where(x => x.Profile != null)
                                    .Select(x => x.Profile.ToEntity(x.Id))
                                    .ToList())
                .ConfigureAwait(false);

            #endregion

            #region UserAddresses

            // All users' address lists are flattened into one list, and each entity is built with
            // its owning user's id.
            var userAddresses = result
                .Where(x => x.Addresses != null)
                .SelectMany(x => x.Addresses.ToEntities(x.Id))
                .ToList();

            await _syncDataContextService
                .UserAddressEntitySyncService
                .Delete(result.Select(x => x.Id).ToList())
                .ConfigureAwait(false);

            await _syncDataContextService
                .UserAddressEntitySyncService
                .InsertOrUpdate(userAddresses)
                .ConfigureAwait(false);

            #endregion

            #region UserDepartments

            await _syncDataContextService
                .UserDepartmentEntitySyncService
                .Delete(result.Select(x => x.Id).ToList())
                .ConfigureAwait(false);

            // Each user's department ids become one entity apiece, each tagged with that user's
            // id.
            await _syncDataContextService
                .UserDepartmentEntitySyncService
                .InsertOrUpdate(result
                                    .SelectMany(x => x.DepartmentIds.ToEntities(x.Id))
                                    .ToList())
                .ConfigureAwait(false);

            #endregion


            // A page shorter than the configured page size is treated as the last one. For
            // example, if the size were 50, a page of 37 users ends the sync, while a page of 50
            // triggers another fetch.
            if (result.Count() < AppSettings.DefaultPageSize)
            {
                return true;
            }

            // The next request starts at this page's highest LastUpdated; for example, a page with
            // values 10, 40 and 25 continues from 40. Each full page adds one more level of
            // recursion.
            var syncResult = await SyncRecursiveUsers(result.Max(x => x.LastUpdated));
            return syncResult;
        }
    }
}
