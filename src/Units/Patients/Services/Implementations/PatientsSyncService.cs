using System;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Addresses.Mappers;
using welbeTra.Core.Units.Patients.API.Abstractions;
using welbeTra.Core.Units.Patients.Mappers;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using MvvmCross.Platform;

namespace welbeTra.Core.Units.Patients.Services.Implementations
{
    /// <summary>
    /// Pulls patients changed since the newest local LastUpdated in pages and rewrites each page's
    /// patients, address links and relationships.
    /// </summary>
    internal class PatientsSyncService : IPatientsSyncService
    {
        #region Readonly properties

        private readonly IDataContextService _dataContextService;
        private readonly IPatientsApiService _patientsApiService;
        private readonly ISyncDataContextService _syncDataContextService;
        /// <summary>
        /// IFNULL turns an empty Patients table into 0, so the first sync starts from the beginning
        /// instead of failing to read a null scalar.
        /// </summary>
        private string GetPatientsMaxUpdatedString = "SELECT IFNULL(MAX(LastUpdated), 0) FROM Patients";

        #endregion

        #region Ctor

        public PatientsSyncService(
            IDataContextService dataContextService,
            IPatientsApiService patientsApiService, ISyncDataContextService syncDataContextService)
        {
            // The three services are stored as given; the constructor does not check them for
            // null.
            _dataContextService = dataContextService;
            _patientsApiService = patientsApiService;
            _syncDataContextService = syncDataContextService;
        }

        #endregion

        /// <summary>
        /// Synchronizes app patients with server patients
        /// </summary>
        /// <returns>Whether the operation was successful or not</returns>
        public async Task<bool> SyncPatients()
        {
            // A full page means more may remain, so the next call starts from the largest
            // LastUpdated in this page; a short page, including an empty one, ends the recursion.
            bool result;

            try
            {
                // Get the corresponding start number
                long from = await _dataContextService.PatientRepository.ExecuteScalarAsync<long>(GetPatientsMaxUpdatedString);

                // Any exception from the scalar query or from any page is caught below, so callers
                // only ever see true or false.
                result = await SyncRecursivePatients(from);
            }
            catch (Exception exception)
            {
                // The handler is resolved at the moment of failure rather than injected through
                // the constructor.
                Mvx.Resolve<IExceptionHandlerService>().HandleException(exception);
                result = false;
            }

            return result;
        }

        #region Private methods

        /// <summary>
        /// Recursively synchronizes the patients with the server
        /// </summary>
        /// <param name="from">Number of the last number downloaded</param>
        /// <returns>Whether the operation was successful or not</returns>
        private async Task<bool> SyncRecursivePatients(long from)
        {
            /*
             * NOTES FOR TESTING:
             *
             * In order to query the API One at a time (and debug each of the GetUpdatedPatients results), you need
             * to change the DefaultPageSize to 1. Then, comment the recursive call to
             * this method and place a breakpoint before the end of the method's execution
            */

            // 1. Get the patients from the server
            var patientsResult = await _patientsApiService.GetUpdatedPatients(from).ConfigureAwait(false);

            // A failed page stops the whole sync; pages already saved stay in the local store.
            if (!patientsResult.OperationSucceeded)
                return false;

            // Materialized once because the list is enumerated many times below and its Count
            // decides whether to fetch another page.
            var patients = patientsResult.Result.Patients.ToList();

            // 2. Insert the patients and mark them as synced
            await _syncDataContextService.PatientEntitySyncService.InsertOrUpdate(patients.ToEntities()).ConfigureAwait(false);

            // 3. Delete all the addresses (relationships, because they're immutable), and insert the new ones
            // 3.1. Delete the relationships
            await _syncDataContextService.PatientAddressEntitySyncService.Delete(patients.Select(x => x.Id).ToList()).ConfigureAwait(false);

            // 3.2. Prepare the addresses entities from the patients
            var addressesEntities = patients.Where(x => x.Addresses != null).SelectMany(x => x.Addresses)
                .GroupBy(x => x.Id).Select(y => y.First()).ToList();

            // Addresses are deduplicated by Id because several patients can share one address; the
            // patient-address links are still built per patient from the full lists.
            if (addressesEntities.Any())
            {
                // 3.3. Insert the new addresses
                await _syncDataContextService.AddressEntitySyncService
                    .InsertOrUpdate(addressesEntities.ToEntities());

                // 3.4. Insert the new relationships
                await _syncDataContextService.PatientAddressEntitySyncService.InsertOrUpdate(
                    patients.Where(x => x.Addresses != null)
                            .SelectMany(x => x.Addresses.Select(y => y.Id).ToPatientAddresses(x.Id))
                            .ToList());
            }
            
            // 4. Delete all the relationships, and insert the new ones
            // 4.1. Delete the relationships
            await _syncDataContextService.RelationshipEntitySyncService.Delete(patients.Select(x => x.Id).ToList()).ConfigureAwait(false);

            // 4.2. Insert the new ones
            await _syncDataContextService.RelationshipEntitySyncService.InsertRelationships(
                patients.Where(x => x.Relationships != null)
                        .SelectMany(x => x.Relationships.ToEntities(x.Id))
                        .ToList()).ConfigureAwait(false);

            // If the amount is less than the default page size, return true, else continue from the last number
            return patients.Count < AppSettings.DefaultPageSize || await SyncRecursivePatients(patients.Max(x => x.LastUpdated));
        }

        #endregion
    }
}
