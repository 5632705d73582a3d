/*
 * Keeps stored callout records in step with incoming batches: delete by id, or upsert by loading
 * the stored rows whose ids match, copying the incoming fields onto them, saving them, and
 * inserting the rest. All three public methods wait on one semaphore, so on a given instance only
 * one of them touches the repository at a time. The upsert methods remove matched records from the
 * caller's list, and they return the updated stored objects followed by the newly inserted ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Services.Abstractions;

namespace welbeTra.Core.Units.Callouts.Services.Implementations
{
    internal class CalloutEntitySyncService : ICalloutEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// A count of one makes this an async mutex. Each public method releases it in a finally
        /// block, so a failing repository call does not leave it held.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _blocker = new System.Threading.SemaphoreSlim(1);

        public CalloutEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        /// <summary>
        /// A null or empty list makes no repository call. Ids with no stored row simply match
        /// nothing.
        /// </summary>
        public async Task Delete(List<string> calloutIds)
        {
            await _blocker.WaitAsync();
            try
            {
                if (calloutIds != null && calloutIds.Any())
                {
                    await _context.CalloutsRepository.DeleteAsync(x => calloutIds.Contains(x.Id));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Example: the input holds ids A, B and C, and only B is stored. B's stored object
        /// receives the incoming fields, including Updated, and is saved. The input list shrinks to
        /// A and C, which are inserted. The result is [B, A, C].
        /// </summary>
        public async Task<List<CalloutEntity>> InsertOrUpdate(List<CalloutEntity> calloutEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<CalloutEntity>();

                if (calloutEntities != null && calloutEntities.Any())
                {
                    var ids = calloutEntities.Select(x => x.Id);

                    // This lookup runs before any write, and its result alone decides which
                    // records are updated and which are inserted.
                    entities = await _context.CalloutsRepository.GetAll(x => ids.Contains(x.Id)).ConfigureAwait(false);

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // If the input holds the same id more than once, only the first
                            // occurrence's values are applied.
                            Update(entity, calloutEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.CalloutsRepository.UpdateAll(entities);

                        // This leaves only records with no stored row, so the insert below does
                        // not repeat them. Every input record whose id matched is removed,
                        // duplicates included, and the caller's list is changed in place.
                        calloutEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // This runs even when every record matched, with an empty list in that case.
                    await _context.CalloutsRepository.InsertAllAsync(calloutEntities).ConfigureAwait(false);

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
        /// Writes 0 into Updated on the given objects themselves, so the caller's instances change
        /// too.
        /// </summary>
        private void ResetUpdatedTime(List<CalloutEntity> callouts)
        {
            foreach (var entity in callouts)
            {
                entity.Updated = 0;
            }
        }

        /// <summary>
        /// Same flow as InsertOrUpdate, except that updated rows keep their stored Updated value
        /// and inserted rows get Updated set to 0.
        /// </summary>
        public async Task<List<CalloutEntity>> InsertOrUpdateWithoutTime(List<CalloutEntity> calloutEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<CalloutEntity>();

                if (calloutEntities != null && calloutEntities.Any())
                {
                    var ids = calloutEntities.Select(x => x.Id);

                    entities = await _context.CalloutsRepository.GetAll(x => ids.Contains(x.Id)).ConfigureAwait(false);

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            UpdateWithoutTime(entity, calloutEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.CalloutsRepository.UpdateAll(entities);

                        calloutEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // This runs after matched records were removed, so only the records about to
                    // be inserted are zeroed.
                    ResetUpdatedTime(calloutEntities);

                    await _context.CalloutsRepository.InsertAllAsync(calloutEntities).ConfigureAwait(false);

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
        /// A null value, meaning no incoming record matched, leaves the stored entity untouched.
        /// Fields not assigned here, such as Id, keep their stored values.
        /// </summary>
        private void Update(CalloutEntity entity, CalloutEntity value)
        {
            if (value == null) return;

            entity.DepartmentId = value.DepartmentId;
            entity.CreatorId = value.CreatorId;
            entity.ResponsibleUserId = value.ResponsibleUserId;
            entity.CityId = value.CityId;
            entity.Status = value.Status;
            entity.SheduledDateTime = value.SheduledDateTime;
            entity.CreationDateTime = value.CreationDateTime;
            entity.ExecutionDateTime = value.ExecutionDateTime;
            entity.AddressId = value.AddressId;
            entity.OrdersTotalAmount = value.OrdersTotalAmount;
            entity.ServicesTotalAmount = value.ServicesTotalAmount;
            entity.TotalAmount = value.TotalAmount;
            entity.Updated = value.Updated;
            entity.Status = value.Status;
            entity.CalloutExecutionTime = value.CalloutExecutionTime;
            entity.Refunded = value.Refunded;
            entity.CreatorFullName = value.CreatorFullName;
        }

        /// <summary>
        /// Copies the same fields as Update except Updated, so the stored timestamp survives the
        /// write.
        /// </summary>
        private void UpdateWithoutTime(CalloutEntity entity, CalloutEntity value)
        {
            if (value == null) return;

            entity.DepartmentId = value.DepartmentId;
            entity.CreatorId = value.CreatorId;
            entity.ResponsibleUserId = value.ResponsibleUserId;
            entity.CityId = value.CityId;
            entity.Status = value.Status;
            entity.SheduledDateTime = value.SheduledDateTime;
            entity.CreationDateTime = value.CreationDateTime;
            entity.ExecutionDateTime = value.ExecutionDateTime;
            entity.AddressId = value.AddressId;
            entity.OrdersTotalAmount = value.OrdersTotalAmount;
            entity.ServicesTotalAmount = value.ServicesTotalAmount;
            entity.TotalAmount = value.TotalAmount;
            entity.Status = value.Status;
            entity.CalloutExecutionTime = value.CalloutExecutionTime;
            entity.Refunded = value.Refunded;
            entity.CreatorFullName = value.CreatorFullName;
        }

    }
}
