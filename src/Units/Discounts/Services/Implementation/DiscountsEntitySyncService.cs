/*
 * Synchronizes discount entities with the discounts repository: it deletes by id, or upserts a
 * batch by loading stored rows whose ids match, copying incoming fields onto them, updating those
 * and inserting the rest. All three public operations take the same single-slot semaphore, so on
 * one instance they run one at a time. The two upsert variants differ only in how they handle
 * LastUpdated. One copies the incoming value onto stored rows; the other keeps the stored value
 * and zeroes it on inserted rows. Both remove matched items from the caller's list and return
 * updated rows followed by inserted ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Discounts.Entities;
using welbeTra.Core.Units.Discounts.Services.Abstractions;

namespace welbeTra.Core.Units.Discounts.Services.Implementation
{
    internal class DiscountsEntitySyncService : IDiscountsEntitySyncService
    {
        private readonly IDataContextService _context;

        /// <summary>
        /// An initial count of 1 makes this a lock shared by every public method. Each WaitAsync is
        /// paired with a Release in a finally block, so a failing repository call does not leave it
        /// held.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public DiscountsEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> discountIds)
        {
            await _blocker.WaitAsync();

            try
            {
                // A null or empty list skips the repository call entirely rather than issuing a
                // delete with an empty filter.
                if (discountIds != null && discountIds.Any())
                    await _context.DiscountsRepository.DeleteAsync(x => discountIds.Contains(x.Id));
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<DiscountEntity>> InsertOrUpdate(List<DiscountEntity> discountEntities)
        {
            await _blocker.WaitAsync();

            try
            {
                var entities = new List<DiscountEntity>();

                if (discountEntities != null && discountEntities.Any())
                {
                    IEnumerable<string> ids = discountEntities.Select(x => x.Id);

                    // The ids are split by Batch(999), and each group is looked up in its own
                    // GetAll call. All the lookups are awaited together with Task.WhenAll and then
                    // flattened into one list of stored rows.
                    var newEntities =
                       await Task.WhenAll(ids.Batch(999)
                                             .Select(x => _context.DiscountsRepository.GetAll(y => x.Contains(y.Id))));


                    entities = newEntities.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        // Each stored row takes its values from the first incoming item with the
                        // same id. Update returns without changes if no item matches.
                        foreach (DiscountEntity entity in entities)
                            Update(entity, discountEntities.FirstOrDefault(x => x.Id == entity.Id));

                        await _context.DiscountsRepository.UpdateAll(entities);

                        // This mutates the caller's list, leaving only ids not found in the store,
                        // and those are inserted next. Example: for input A, B, C with only A
                        // stored, A is updated, B and C are inserted, and the result is A, B, C.
                        discountEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    await _context.DiscountsRepository.InsertAllAsync(discountEntities)
                                  .ConfigureAwait(false);

                    entities.AddRange(discountEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<DiscountEntity>> InsertOrUpdateWithoutTime(List<DiscountEntity> discountEntities)
        {
            await _blocker.WaitAsync();

            try
            {
                var entities = new List<DiscountEntity>();

                if (discountEntities != null && discountEntities.Any())
                {
                    IEnumerable<string> ids = discountEntities.Select(x => x.Id);

                    var newEntities =
                       await Task.WhenAll(ids.Batch(999)
                                             .Select(x => _context.DiscountsRepository.GetAll(y => x.Contains(y.Id))));


                    entities = newEntities.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (DiscountEntity entity in entities)
                            UpdateWithoutTime(entity, discountEntities.FirstOrDefault(x => x.Id == entity.Id));

                        await _context.DiscountsRepository.UpdateAll(entities);

                        discountEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // Only newly inserted rows get LastUpdated set to 0. Updated rows keep their
                    // stored timestamp because UpdateWithoutTime does not copy it.
                    ResetUpdatedTime(discountEntities);

                    await _context.DiscountsRepository.InsertAllAsync(discountEntities)
                                  .ConfigureAwait(false);

                    entities.AddRange(discountEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        private void ResetUpdatedTime(List<DiscountEntity> entities)
        {
            foreach (DiscountEntity entity in entities)
                entity.LastUpdated = 0;
        }

        /// <summary>
        /// Copies the descriptive fields but not LastUpdated, so a stored timestamp survives the
        /// update.
        /// </summary>
        private void UpdateWithoutTime(DiscountEntity entity, DiscountEntity value)
        {
            if (value == null)
                return;

            entity.Comment = value.Comment;
            entity.Name = value.Name;
            entity.IsActive = value.IsActive;
            entity.DateEnd = value.DateEnd;
            entity.DateStart = value.DateStart;
            entity.Type = value.Type;
            entity.Value = value.Value;
            entity.IsActive = value.IsActive;
        }

        /// <summary>
        /// Works like UpdateWithoutTime but also copies LastUpdated from the incoming item.
        /// </summary>
        private void Update(DiscountEntity entity, DiscountEntity value)
        {
            if (value == null)
                return;

            entity.LastUpdated = value.LastUpdated;
            entity.Comment = value.Comment;
            entity.Name = value.Name;
            entity.IsActive = value.IsActive;
            entity.DateEnd = value.DateEnd;
            entity.DateStart = value.DateStart;
            entity.Type = value.Type;
            entity.Value = value.Value;
            entity.IsActive = value.IsActive;
        }
    }
}
