/*
 * Saves a doctor through the doctors API and then mirrors the change locally. It upserts the
 * doctor row, replaces the doctor's clinic links and pushes a freshly read view of the doctor to
 * in-app listeners. The local writes must finish before the view is read, so the notification
 * carries the saved data.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Units.Doctors.API.Abstractions;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using welbeTra.Core.Units.Doctors.Mappers;
using welbeTra.Core.Units.Doctors.Models;
using welbeTra.Core.Units.Doctors.DTO;
using welbeTra.Core.Units.Doctors.Entities;

namespace welbeTra.Core.Units.Doctors.Services.Implementation
{
    public class DoctorOperationService: IDoctorOperationService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IInternalNotificationHubService _internalNotificationHubService;
        private readonly IDoctorCacheService _doctorCacheService;
        private readonly IDoctorsApiService _doctorsApiService;

        public DoctorOperationService(
            ISyncDataContextService syncDataContextService,
            IInternalNotificationHubService internalNotificationHubService,
            IDoctorCacheService doctorCacheService,
            IDoctorsApiService doctorsApiService)
        {
            _syncDataContextService = syncDataContextService;
            _internalNotificationHubService = internalNotificationHubService;
            _doctorCacheService = doctorCacheService;
            _doctorsApiService = doctorsApiService;
        }

        public async Task<TryResult<string>> SaveDoctor(Doctor doctorData)
        {
            var resultTry = await _doctorsApiService.SaveDoctor(doctorData);

            // Only a failed call with a server error aborts here. Any other failed API result
            // still falls through to the local writes and ends up returning success.
            if (!resultTry.OperationSucceeded
                && resultTry.ApiResult == ApiResult.ServerError)
            {
                return TryResult.Create(false, resultTry.ErrorKey);
            }

            await _syncDataContextService.DoctorsEntitySyncService.InsertOrUpdateWithoutTime(new List<DoctorEntity>
            {
                doctorData.ToEntity()
            });

            // Existing clinic links are deleted on both branches. A null or empty ClinicIds
            // therefore leaves the doctor with no links, and a non-empty list replaces the links
            // rather than adding to them.
            if (doctorData.ClinicIds == null || doctorData.ClinicIds.Count == 0)
            {
                await _syncDataContextService.DoctorClinicsEntitySyncService.Delete(new List<string> { doctorData.Id });
            }
            else
            {
                await _syncDataContextService.DoctorClinicsEntitySyncService.Delete(new List<string> { doctorData.Id });
                await _syncDataContextService.DoctorClinicsEntitySyncService.Insert(doctorData.ClinicIds?.ToDoctorClinicEntities(doctorData.Id));
            }

            var notificationHubService = _internalNotificationHubService;
            // The view is read back after the writes, so listeners receive the doctor as now
            // stored, not the incoming doctorData.
            var fullDoctor = await _doctorCacheService.GetDoctorView(doctorData.Id);
            notificationHubService.DoctorsChanged(new[] { fullDoctor });

            // Success carries an empty string; only the server-error path returns an error key.
            return TryResult.Create(true, string.Empty);
        }
    }
}
