/*
 * Keeps stored duty records in step with incoming batches: it deletes rows by id, and it splits an
 * incoming list into rows that already exist, which get their fields copied and are updated, and
 * new rows, which are inserted. A single-slot semaphore makes Delete and InsertOrUpdate wait for
 * each other on the same instance, so their repository calls never interleave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Duties.Entities;
using System.Linq.Expressions;
using welbeTra.Core.Units.Duties.Services.Abstractions;

namespace welbeTra.Core.Units.Duties.Services.Implementation
{
    class DutiesEntitySyncService : IDutiesEntitySyncService
    {
        readonly IDataContextService _context;
        /// <summary>
        /// An initial count of 1 lets only one Delete or InsertOrUpdate run at a time. Each method
        /// releases it in finally, so an exception does not leave it held.
        /// </summary>
        readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public DutiesEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> dutyIds)
        {
            await _blocker.WaitAsync();

            try
            {
                // A null or empty list skips the repository call entirely.
                if (dutyIds != null && dutyIds.Any())
                {
                    await _context.DutyRepository.DeleteAsync(x => dutyIds.Contains(x.Id));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<DutyEntity>> InsertOrUpdate(List<DutyEntity> dutyEntities)
        {
            await _blocker.WaitAsync();

            try
            {
                var entities = new List<DutyEntity>();

                if (dutyEntities != null && dutyEntities.Any())
                {
                    var ids = dutyEntities.Select(x => x.Id);
                    // Loads the stored rows whose Id matches any incoming id. These are the rows
                    // that will be updated rather than inserted.
                    entities = await _context.DutyRepository.GetAll(x => ids.Contains(x.Id)).ConfigureAwait(false);

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            Update(entity, dutyEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.DutyRepository.UpdateAll(entities);
                        // Strips the already-updated ids from the caller's own list, so only new
                        // ids reach InsertAllAsync. For incoming A, B and C with only A stored, A
                        // is updated and B and C are inserted. The result holds the stored A
                        // instance plus the incoming B and C.
                        dutyEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    await _context.DutyRepository.InsertAllAsync(dutyEntities).ConfigureAwait(false);
                    entities.AddRange(dutyEntities);
                }
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Copies only the user, department and start and end dates. Any other field on the stored
        /// entity keeps its value.
        /// </summary>
        void Update(DutyEntity entity, DutyEntity value)
        {
            if (value == null)
                return;

            entity.UserId = value.UserId;
            entity.DepartmentId = value.DepartmentId;
            entity.DateEnd = value.DateEnd;
            entity.DateStart = value.DateStart;
        }
    }
}
