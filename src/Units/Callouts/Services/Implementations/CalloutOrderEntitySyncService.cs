/*
 * Deletes and upserts callout-order link rows, with a one-slot semaphore so Delete and
 * InsertOrUpdate calls on the same instance run one at a time. InsertOrUpdate looks up stored rows
 * by id, copies the incoming CalloutId and OrderId onto them and updates them, then inserts the
 * rest.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Callouts.Services.Implementations
{
    internal class CalloutOrderEntitySyncService : ICalloutOrderEntitySyncService
    {
        private readonly IDataContextService _context;

        /// <summary>
        /// Shared by both public methods and released in finally, so a throwing repository call
        /// does not leave later callers waiting forever.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public CalloutOrderEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> calloutIds)
        {
            await _blocker.WaitAsync();

            try
            {
                // A null or empty list deletes nothing.
                if (calloutIds != null && calloutIds.Any())
                {
                    await _context.CalloutOrdersRepository.DeleteAsync(x => calloutIds.Contains(x.CalloutId));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<CalloutOrderEntity>> InsertOrUpdate(List<CalloutOrderEntity> calloutEntities)
        {
            await _blocker.WaitAsync();

            try
            {
                List<CalloutOrderEntity> entities = new List<CalloutOrderEntity>();

                if (calloutEntities != null && calloutEntities.Any())
                {
                    // Ids are split into groups of 999 and the groups are queried concurrently;
                    // for example, 2500 ids give queries of 999, 999 and 502.
                    List<CalloutOrderEntity>[] localCalloutEntities = await Task.WhenAll(calloutEntities.Select(x => x.Id).Batch(999).Select(x => _context.CalloutOrdersRepository.GetAll(y => x.Contains(y.Id))));

                    entities = localCalloutEntities.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // Matches by Id, so if the input holds the same Id twice only the
                            // first entry is applied.
                            Update(entity, calloutEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }
                        await _context.CalloutOrdersRepository.UpdateAll(entities);
                        // Changes the caller's list in place, so after the call it holds only the
                        // entries that were inserted.
                        calloutEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    await _context.CalloutOrdersRepository.InsertAllAsync(calloutEntities).ConfigureAwait(false);
                    // The returned list holds the updated rows first, then the inserted ones.
                    entities.AddRange(calloutEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// A null value leaves the stored row unchanged, and Id is never overwritten.
        /// </summary>
        private void Update(CalloutOrderEntity entity, CalloutOrderEntity value)
        {
            if (value == null) return;

            entity.CalloutId = value.CalloutId;
            entity.OrderId = value.OrderId;
        }
    }
}
