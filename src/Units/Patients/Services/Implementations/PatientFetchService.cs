/*
 * Resolves patients from the local cache first and only asks the patients API for whatever the
 * cache lacks, writing any API results back through the patient sync service so later lookups are
 * served locally. The batch lookup succeeds only when every requested id ends up resolved, while
 * the phone-number lookup returns the first hit from either source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Patients.API.Abstractions;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Mappers;
using welbeTra.Core.Units.Patients.Services.Abstractions;

namespace welbeTra.Core.Units.Patients.Services.Implementations
{
    public class PatientFetchService : IPatientFetchService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IPatientCacheService _patientCacheService;
        private readonly IPatientsApiService _patientsApiService;
        private readonly IRelationshipEntitySyncService _relationshipEntitySyncService;

        public PatientFetchService(ISyncDataContextService syncDataContextService,
            IPatientCacheService patientCacheService,
            IPatientsApiService patientsApiService,
            IRelationshipEntitySyncService relationshipEntitySyncService)
        {
            _syncDataContextService = syncDataContextService;
            _patientCacheService = patientCacheService;
            _patientsApiService = patientsApiService;
            _relationshipEntitySyncService = relationshipEntitySyncService;
        }

        /// <summary>
        /// Duplicate ids make the counts differ: for [a, a] with one cached a, 1 ≠ 2, so the
        /// filtering step runs and leaves nothing to fetch.
        /// </summary>
        public async Task<TryResult<List<PatientEntity>>> FetchPatients(List<string> ids)
        {
            var patientsFromDb = await _patientCacheService.GetPatients(ids);

            if (patientsFromDb.Count == ids.Count)
            {
                return TryResult.Create(true, patientsFromDb);
            }

            // Keeps only the ids the cache did not return. For example, [a, b, c] with a cached
            // becomes [b, c].
            ids = ids.Where(y => !patientsFromDb.Select(x => x.Id).Contains(y)).ToList();

            // Reached when the counts differ but every id is already covered, as in the
            // duplicate-id case, which then succeeds with the cached list.
            if (!ids.Any())
            {
                return TryResult.Create(true, patientsFromDb);
            }

            var response = await _patientsApiService.GetPatients(ids);

            if (!response.OperationSucceeded)
            {
                return TryResult.Unsucceed<List<PatientEntity>>();
            }

            var patients = PatientMapper.ToEntities(response.Result.Patients);

            // Fetched patients are persisted even if the batch then fails below, so a later retry
            // finds them in the cache.
            await _syncDataContextService.PatientEntitySyncService.InsertOrUpdate(patients.ToList());

            // A partial answer, such as 1 patient for [b, c], counts as failure and discards the
            // cached patients from the result.
            if (ids.Count == response.Result.Patients.Count())
            {
                patientsFromDb.AddRange(patients);

                return TryResult.Create(true, patientsFromDb);
            }

            return TryResult.Unsucceed<List<PatientEntity>>();
        }

        public async Task<TryResult<PatientEntity>> FetchPatientByNumber(string number)
        {
            var patientFromDb = await _patientCacheService.GetPatientByNumber(number);

            if (patientFromDb != null)
            {
                return TryResult.Create(true, patientFromDb);
            }

            // On a cache miss the number is looked up remotely as a phone number.
            var response = await _patientsApiService.FindPatientByPhone(number);

            if (!response.OperationSucceeded)
            {
                return TryResult.Unsucceed<PatientEntity>();
            }

            var patient = PatientMapper.ToEntity(response.Result.Patient);

            await _syncDataContextService.PatientEntitySyncService.InsertOrUpdate(new List<PatientEntity> { patient });

            return TryResult.Create(true, patient);
        }
    }
}
