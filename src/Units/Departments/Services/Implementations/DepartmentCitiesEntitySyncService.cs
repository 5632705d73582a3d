/*
 * Keeps department-to-city records in the data context in step with incoming lists, either
 * deleting rows by department id or updating existing rows and inserting the rest. Both public
 * methods take the same one-slot semaphore, so on a given instance a delete and an upsert never
 * overlap. The upsert looks up stored rows by department id and copies the values of the first
 * incoming match onto each one. It then saves those rows and inserts only the incoming entries
 * whose department had no stored row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Services.Abstractions;

namespace welbeTra.Core.Units.Departments.Services.Implementations
{
    internal class DepartmentCitiesEntitySyncService : IDepartmentCitiesEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// One permit only: other callers wait here, and the finally blocks release it even when a
        /// repository call throws.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public DepartmentCitiesEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> departmentIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // A null or empty list skips the repository call entirely.
                if (departmentIds?.Any() == true)
                {
                    await _context.DepartmentCitiesRepository.DeleteAsync(
                        x => departmentIds.Contains(x.DepartmentId));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<DepartmentCityEntity>> InsertOrUpdate(List<DepartmentCityEntity> userDepartmentEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<DepartmentCityEntity>();
                if (userDepartmentEntities?.Any() == true)
                {
                    var userEntityIds = userDepartmentEntities.Select(x => x.DepartmentId);
                    // Each Batch(999) group becomes its own GetAll query, all awaited together,
                    // and their results are flattened into one list below.
                    var entityArray = await Task.WhenAll(userEntityIds
                        .Batch(999)
                        .Select(x => _context.DepartmentCitiesRepository.GetAll(y => x.Contains(y.DepartmentId))));

                    entities = entityArray.SelectMany(d => d).ToList();
                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                            Update(entity, userDepartmentEntities.FirstOrDefault(x => x.DepartmentId == entity.DepartmentId));
                        await _context.DepartmentCitiesRepository.UpdateAll(entities);
                        // This changes the caller's list: entries whose department already had a
                        // stored row are dropped, so only new ones reach InsertAllAsync. Duplicate
                        // department ids are all removed, though only the first supplied values.
                        userDepartmentEntities.RemoveAll(x => entities.Any(y => y.DepartmentId == x.DepartmentId));
                    }
                }
                else
                {
                    return entities;
                }
                await _context.DepartmentCitiesRepository.InsertAllAsync(userDepartmentEntities).ConfigureAwait(false); ;
                // The result holds the updated stored rows followed by the newly inserted input
                // entries.
                entities.AddRange(userDepartmentEntities);
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }
        private void Update(DepartmentCityEntity entity, DepartmentCityEntity value)
        {
            if (value == null) return;
            entity.DepartmentId = value.DepartmentId;
            entity.CityId = value.CityId;
        }
    }
}
