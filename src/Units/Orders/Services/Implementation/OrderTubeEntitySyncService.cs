/*
 * Writes order tubes to local storage, updating rows that already exist by Id and inserting the
 * rest, and deletes tubes by order id. Both public methods take the same one-slot semaphore, so
 * within one instance a delete and an upsert never overlap, and each releases it in finally even
 * when the repository throws. InsertOrUpdate loads matching rows in batches of ids, copies
 * incoming fields onto them through Update, saves them, then inserts whatever was not found.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Services.Abstractions;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    internal class OrderTubeEntitySyncService : IOrderTubeEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// An initial count of 1 makes this a mutual-exclusion lock that, unlike a lock statement,
        /// can be held across await.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public OrderTubeEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> orderIds)
        {
            await _blocker.WaitAsync();

            try
            {
                // A null or empty list skips the repository call, and the finally block still
                // releases the lock.
                if (orderIds != null && orderIds.Any())
                {
                    await _context.OrdersTubesRepository.DeleteAsync(x => orderIds.Contains(x.OrderId));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<OrderTubeEntity>> InsertOrUpdate(List<OrderTubeEntity> orderTubesEntities)
        {
            await _blocker.WaitAsync();

            try
            {
                var entities = new List<OrderTubeEntity>();

                if (orderTubesEntities != null && orderTubesEntities.Any())
                {
                    //Update
                    var ids = orderTubesEntities.Select(x => x.Id);
                    // Ids are queried 999 at a time, so each Contains query binds at most 999 ids;
                    // for example, 2500 ids give batches of 999, 999 and 502, run concurrently.
                    var localEntities = await Task.WhenAll(ids.Batch(999).Select(x => _context.OrdersTubesRepository.GetAll(y => x.Contains(y.Id))));
                    entities = localEntities.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {                            
                            // If the input repeats an Id, only its first occurrence supplies the
                            // values copied onto the stored row.
                            Update(entity, orderTubesEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }
                        
                        await _context.OrdersTubesRepository.UpdateAll(entities);

                        //Remove updated items from insert collection
                        orderTubesEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    //Insert
                    await _context.OrdersTubesRepository.InsertAllAsync(orderTubesEntities).ConfigureAwait(false);

                    //Return all affected items
                    entities.AddRange(orderTubesEntities);
                }

                // The result lists updated rows first, then inserted ones; null or empty input
                // yields an empty list.
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Copies OrderId, Color, Name, ExtId and Quantity onto the stored entity and leaves its Id
        /// unchanged.
        /// </summary>
        private void Update(OrderTubeEntity entity, OrderTubeEntity value)
        {
            if (value == null)
                return;

            entity.OrderId = value.OrderId;
            entity.Color = value.Color;
            entity.Name = value.Name;
            entity.ExtId = value.ExtId;
            entity.Quantity = value.Quantity;
        }
    }
}
