/*
 * Pulls changed clinics from the API into the local database page by page. SyncClinics reads the
 * highest LastUpdated stored in the Clinics table as a starting point. SyncRecursiveClinics then
 * fetches clinics from that point and upserts them. It repeats from each page's highest
 * LastUpdated until a page returns fewer than DefaultPageSize items. Any exception goes to the
 * exception handler and the sync reports false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Clinics.API.Abstractions;
using welbeTra.Core.Units.Clinics.DTO;
using welbeTra.Core.Units.Clinics.Mappers;
using welbeTra.Core.Units.Clinics.Services.Abstractions;
using MvvmCross.Platform;

namespace welbeTra.Core.Units.Clinics.Services.Implementations
{
	internal class ClinicsSyncService : IClinicsSyncService
	{
        #region Fields

        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IDataContextService _dataContextService;
        private readonly IClinicsApiService _clinicsApiService;

	    #endregion


        public ClinicsSyncService(ISyncDataContextService syncDataContextService,
           IDataContextService dataContextService,
           IClinicsApiService clinicsApiService)
        {
            _syncDataContextService = syncDataContextService;
            _dataContextService = dataContextService;
            _clinicsApiService = clinicsApiService;
        }

        public async Task<bool> SyncClinics()
	    {
	        try
	        {
	            // IFNULL turns an empty table's NULL maximum into 0, so a first sync starts from
	            // 0.
	            var lastUpdated =
	                await _dataContextService.ClinicsRepository.ExecuteScalarAsync(
	                        "SELECT IFNULL(MAX(LastUpdated), 0) FROM Clinics");

	            var result = await SyncRecursiveClinics(lastUpdated);

                return result ;
	        }
	        catch (Exception ex)
	        {
	            Mvx.Resolve<IExceptionHandlerService>().HandleException(ex);
                return false;
	        }
	    }

        private async Task<bool> SyncRecursiveClinics(long from)
        {
            var response = await _clinicsApiService.GetUpdatedClinics(from).ConfigureAwait(false);

            // A failed call ends the chain with false; pages stored before it stay in the
            // database.
            if (!response.OperationSucceeded)
                return false;

            var clinics = response.Result.Clinics;

            // Each page is written before the next request, so an interruption keeps the earlier
            // pages.
            await _syncDataContextService.ClinicsEntitySyncService.InsertOrUpdate(clinics.ToEntities()).ConfigureAwait(false);

            // A short page is taken as the last one, e.g. with a page size of 50, a page of 12
            // ends the sync.
            if (clinics.Count() < AppSettings.DefaultPageSize)
                return true;

            // The newest LastUpdated in this page becomes the next starting point, e.g. a page
            // whose largest value is 1700 makes the next call with from = 1700.
            return await SyncRecursiveClinics(clinics.Max(x => x.LastUpdated));
        }
    }
}
