/*
 * Inserts, updates and deletes DepartmentServiceInfoEntity records through the data context's
 * repository, and the three public methods share one SemaphoreSlim with a count of one, so only
 * one of them runs at a time on an instance. Each upsert loads the stored rows whose Id matches an
 * incoming item, copies the incoming fields onto those stored instances and saves them with
 * UpdateAll. It then inserts the incoming items that had no match. The two upsert variants differ
 * only in Updated: InsertOrUpdate copies it, while InsertOrUpdateWithoutTime keeps the stored
 * value and sets inserted items to zero.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Services.Abstractions;
using System.Linq;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Common.Database.Abstractions;
using System;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    internal class DepartmentServiceInfoEntitySyncService : IDepartmentServiceInfoEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// A second call waits here until the running one releases in its finally block, so the
        /// release must stay in finally or a thrown exception would block every later call.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public DepartmentServiceInfoEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task<List<DepartmentServiceInfoEntity>> InsertOrUpdate(List<DepartmentServiceInfoEntity> departmentServiceInfoEntities)
        {
            await _blocker.WaitAsync();

            try
            {
                var entities = new List<DepartmentServiceInfoEntity>();

                // Null or empty input returns a new empty list without touching the repository.
                if (departmentServiceInfoEntities == null || !departmentServiceInfoEntities.Any())
                    return entities;

                var ids = departmentServiceInfoEntities.Select(x => x.Id);
                // The ids are grouped with Batch(999), and each group is queried concurrently; the
                // results are flattened below.
                var batches = await Task.WhenAll(ids.Batch(999).Select(x => _context.DepartmentServiceInfoRepository.GetAll(y => x.Contains(y.Id))));
                entities = batches.SelectMany(d => d).ToList();

                if (entities.Any())
                {
                    foreach (var entity in entities)
                    {
                        // FirstOrDefault applies the first incoming item with this Id, so when the
                        // input repeats an Id, the later duplicates are never applied.
                        Update(entity, departmentServiceInfoEntities.FirstOrDefault(x => x.Id == entity.Id));
                    }

                    await _context.DepartmentServiceInfoRepository.UpdateAll(entities);
                    // Removes every matched item from the caller's own list, duplicates included,
                    // so the argument afterwards holds only items to insert. Example: input A, B,
                    // C with A stored, so A is updated and B, C are inserted.
                    departmentServiceInfoEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                }

                await _context.DepartmentServiceInfoRepository.InsertAllAsync(departmentServiceInfoEntities).ConfigureAwait(false);
                // The result lists the stored instances that were updated, followed by the
                // caller's inserted objects, e.g. stored A, then B, C.
                entities.AddRange(departmentServiceInfoEntities);
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<DepartmentServiceInfoEntity>> InsertOrUpdateWithoutTime(List<DepartmentServiceInfoEntity> departmentServiceInfoEntities)
        {
            await _blocker.WaitAsync();

            try
            {
                var entities = new List<DepartmentServiceInfoEntity>();

                if (departmentServiceInfoEntities == null || !departmentServiceInfoEntities.Any())
                    return entities;

                var ids = departmentServiceInfoEntities.Select(x => x.Id);
                var batches = await Task.WhenAll(ids.Batch(999).Select(x => _context.DepartmentServiceInfoRepository.GetAll(y => x.Contains(y.Id))));
                entities = batches.SelectMany(d => d).ToList();

                if (entities.Any())
                {
                    foreach (var entity in entities)
                    {
                        UpdateWithoutTime(entity, departmentServiceInfoEntities.FirstOrDefault(x => x.Id == entity.Id));
                    }

                    await _context.DepartmentServiceInfoRepository.UpdateAll(entities);
                    departmentServiceInfoEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                }

                // Only inserted items get Updated set to zero; updated rows keep their stored
                // Updated value.
                ResetUpdatedTime(departmentServiceInfoEntities);
                await _context.DepartmentServiceInfoRepository.InsertAllAsync(departmentServiceInfoEntities).ConfigureAwait(false);
                entities.AddRange(departmentServiceInfoEntities);
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task Delete(List<string> departmentServiceInfoIds)
        {
        await _blocker.WaitAsync();

        try
        {
            // A null or empty id list does nothing.
            if (departmentServiceInfoIds != null && departmentServiceInfoIds.Any())
            {
                await _context.DepartmentServiceInfoRepository.DeleteAsync(x => departmentServiceInfoIds.Contains(x.Id));
            }
        }
        finally
        {
            _blocker.Release();
        }
    }

    private static void Update(DepartmentServiceInfoEntity entity, DepartmentServiceInfoEntity value)
        {
            // A stored row with no incoming match is left unchanged.
            if (value == null)
                return;

            entity.DepartmentId = value.DepartmentId;
            entity.Price = value.Price;
            entity.ServiceId = value.ServiceId;
            entity.WorkingDays = value.WorkingDays;
            entity.IsDiscountAllowedForDepartment = value.IsDiscountAllowedForDepartment;
            entity.Updated = value.Updated;
        }

        /// <summary>
        /// Copies the same fields as Update except Updated, so the stored timestamp survives.
        /// </summary>
        private static void UpdateWithoutTime(DepartmentServiceInfoEntity entity, DepartmentServiceInfoEntity value)
        {
            if (value == null)
                return;

            entity.DepartmentId = value.DepartmentId;
            entity.Price = value.Price;
            entity.ServiceId = value.ServiceId;
            entity.WorkingDays = value.WorkingDays;
            entity.IsDiscountAllowedForDepartment = value.IsDiscountAllowedForDepartment;
        }

        private void ResetUpdatedTime (List<DepartmentServiceInfoEntity> entities)
        {
            foreach (var entity in entities)
            {
                entity.Updated = (long)0;
            }
        }
    }
}
