/*
 * Returns doctor entities for a list of ids. It reads the local cache first and calls the doctors
 * API only for the ids the cache lacks. Remotely fetched doctors are written to the local database
 * before the result is built, so later lookups can be served from the cache.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Doctors.API.Abstractions;
using welbeTra.Core.Units.Doctors.DTO;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Doctors.Mappers;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Doctors.Services.Implementation
{
    public class DoctorFetchService: IDoctorFetchService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IDoctorsApiService _doctorsApiService;
        private readonly IDoctorCacheService _doctorCacheService;
        public DoctorFetchService(
            ISyncDataContextService syncDataContextService,
            IDoctorsApiService doctorsApiService,
            IDoctorCacheService doctorCacheService)
        {
            _syncDataContextService = syncDataContextService;
            _doctorsApiService = doctorsApiService;
            _doctorCacheService = doctorCacheService;
        }

        public async Task<TryResult<List<DoctorEntity>>> FetchDoctors(List<string> ids)
        {
            var doctorsFromDb = await _doctorCacheService.GetDoctors(ids);
            // Equal counts are treated as a full cache hit. For example, three ids with three
            // cached doctors return without any network call.
            if (doctorsFromDb.Count == ids.Count)
            {
                return TryResult.Create(true, doctorsFromDb);
            }

            // Keeps only the ids missing from the cache; with [a,b,c] requested and only a cached,
            // ids becomes [b,c].
            ids = ids.Where(y => !doctorsFromDb.Select(x => x.Id).Contains(y)).ToList();

            // Reached when every id was cached but the counts still differed, for example when the
            // input has duplicate ids.
            if (!ids.Any())
            {
                return TryResult.Create(true, doctorsFromDb);
            }

            var getDoctorsApiResult = await _doctorsApiService.GetDoctors(ids);
            if (!getDoctorsApiResult.OperationSucceeded)
            {
                return TryResult.Unsucceed<List<DoctorEntity>>();
            }

            var doctorEntities = getDoctorsApiResult.Result.Doctors.ToEntities();
            await _syncDataContextService.DoctorsEntitySyncService.InsertOrUpdate(doctorEntities.ToList());

            // The fetched entities are already stored here. If the API returned fewer doctors than
            // requested ids, the call reports failure even though that partial set was saved.
            if (ids.Count == getDoctorsApiResult.Result.Doctors.Count())
            {
                doctorsFromDb.AddRange(doctorEntities);
                return TryResult.Create(true, doctorsFromDb);
            }

            return TryResult.Unsucceed<List<DoctorEntity>>();
        }
    }
}
