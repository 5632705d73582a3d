/*
 * Saves a clinic through the remote API, then stores it locally, reloads its view from the clinic
 * cache and announces the change to in-app listeners. The one method runs these steps in that
 * order, so listeners receive a view read after the local write.
 */
using System;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Units.Clinics.API.Abstractions;
using welbeTra.Core.Units.Clinics.DbView;
using welbeTra.Core.Units.Clinics.Mappers;
using welbeTra.Core.Units.Clinics.Models;
using welbeTra.Core.Units.Clinics.Services.Abstractions;

namespace welbeTra.Core.Units.Clinics.Services.Implementations
{
    public class ClinicOperationService : IClinicOperationService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IInternalNotificationHubService _internalNotificationHubService;
        private readonly IClinicCacheService _clinicCacheService;
        private readonly IClinicsApiService _clinicsApiService;

        public ClinicOperationService(ISyncDataContextService syncDataContextService, IInternalNotificationHubService internalNotificationHubService, IClinicCacheService clinicCacheService , IClinicsApiService clinicsApiService)
        {
            _syncDataContextService = syncDataContextService;
            _internalNotificationHubService = internalNotificationHubService;
            _clinicCacheService = clinicCacheService;
            _clinicsApiService = clinicsApiService;
		}

		public async Task<TryResult<string>> SaveClinic(Clinic clinic)
		{
			var apiResponse = await _clinicsApiService.SaveClinic(clinic);
			if (!apiResponse.OperationSucceeded)
			{
				// Only a server error stops the save here; a failed call with any other result
				// still goes on to the local write and the notification.
				if (apiResponse.ApiResult == ApiResult.ServerError)
				{
					return TryResult.Create(false, apiResponse.ErrorKey);
				}
			}

			await _syncDataContextService.ClinicsEntitySyncService.InsertOrUpdateWithoutTime(new System.Collections.Generic.List<Entities.ClinicEntity>()
			{
				clinic.ToEntity()
			});

			var notificationHub = _internalNotificationHubService;
			// The view is read back from the cache after the write rather than built from the
			// passed clinic.
			var updatedClinicView = await _clinicCacheService.GetClinicView(clinic.Id);
			notificationHub.ClinicsChanged(new ClinicView[] {updatedClinicView});

			// Success carries an empty string where a failure carries the API's error key.
			return TryResult.Create(true, string.Empty);
		}
    }
}
