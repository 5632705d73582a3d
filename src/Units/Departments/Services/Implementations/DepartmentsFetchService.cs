/*
 * Resolves a list of department ids to entities, trying the local cache first and asking the API
 * only for the ids it lacks. Departments fetched from the API are saved locally before the result
 * is decided. The call succeeds only when every requested id ends up resolved; otherwise the
 * result is unsucceeded, without the partial list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Departments.API.Abstractions;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Mappers;
using welbeTra.Core.Units.Departments.Services.Abstractions;

namespace welbeTra.Core.Units.Departments.Services.Implementations
{
    public class DepartmentsFetchService : IDepartmentsFetchService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IDepartmentsApiService _departmentsApiService;

        public DepartmentsFetchService(ISyncDataContextService syncDataContextService, IDepartmentCacheService departmentCacheService, IDepartmentsApiService departmentsApiService)
        {
            _syncDataContextService = syncDataContextService;
            _departmentCacheService = departmentCacheService;
            _departmentsApiService = departmentsApiService;
        }

        public async Task<TryResult<List<DepartmentEntity>>> FetchDepartments(List<string> ids)
        {
            var departmentsFromDb = await _departmentCacheService.GetDepartments(ids);
            // When the counts already match, the cached list is returned as is, with no check of
            // which ids it holds.
            if (departmentsFromDb.Count == ids.Count)
                return TryResult.Create(true, departmentsFromDb);

            // Keeps only the ids not found in the cache: asking for [a, b, c] with a and c cached
            // leaves [b].
            ids = ids.Where(y => !departmentsFromDb.Select(x => x.Id).Contains(y)).ToList();
            // Nothing left to fetch means every id is already covered, so the cached list is a
            // full answer.
            if (!ids.Any())
                return TryResult.Create(true, departmentsFromDb);

            var departmentsFromApi = await _departmentsApiService.GetDepartments(ids);
            if (!departmentsFromApi.OperationSucceeded)
                return TryResult.Unsucceed<List<DepartmentEntity>>();

            var departments = departmentsFromApi.Result.Departments.ToEntities();
            await _syncDataContextService.DepartmentEntitySyncService.InsertOrUpdate(departments.ToList());

            // Success needs one department back per missing id: asking for 2 and getting 1 fails,
            // even though that 1 was already saved above.
            if (ids.Count == departmentsFromApi.Result.Departments.Count())
            {
                departmentsFromDb.AddRange(departments);
                return TryResult.Create(true, departmentsFromDb);
            }

            return TryResult.Unsucceed<List<DepartmentEntity>>();
        }
    }
}
