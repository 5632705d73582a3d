/*
 * Keeps stored order questions in line with incoming lists: it deletes the questions of given
 * orders, and it upserts question entities by Id. Both public methods take the same semaphore, so
 * within one instance a delete and an upsert never overlap. An upsert first loads the existing
 * rows for the incoming ids and overwrites their fields. It then saves them and inserts only the
 * remaining new entities.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    internal class OrderQuestionEntitySyncService : IOrderQuestionEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// An initial count of one makes this a single-holder async lock, released in each method's
        /// finally block even when a repository call throws.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public OrderQuestionEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> orderIds)
        {
            await _blocker.WaitAsync().ConfigureAwait(false);

            try
            {
                // A null or empty list is ignored, so the repository is never asked to delete with
                // an empty filter.
                if (orderIds != null && orderIds.Any())
                {
                    await _context.OrdersQuestionsRepository.DeleteAsync(x => orderIds.Contains(x.OrderId));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// The caller's list is changed in place: entities that already existed are removed from
        /// it, so afterwards it holds only the inserted ones.
        /// </summary>
        public async Task<List<OrderQuestionEntity>> InsertOrUpdate(List<OrderQuestionEntity> orderQuestionEntities)
        {
            await _blocker.WaitAsync().ConfigureAwait(false);

            try
            {
                var entities = new List<OrderQuestionEntity>();

                if (orderQuestionEntities != null && orderQuestionEntities.Any())
                {
                    // The ids are split into batches of 999 by the Batch extension, and each batch
                    // is looked up with its own query; the queries run concurrently and their
                    // results are flattened below.
                    var currEntities = await Task.WhenAll(orderQuestionEntities
                            .Select(x => x.Id)
                            .Batch(999)
                            .Select(x => _context.OrdersQuestionsRepository.GetAll(y => x.Contains(y.Id))))
                        .ConfigureAwait(false);

                    entities = currEntities.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // For ids A, B and C with only A stored, A's loaded row takes the
                            // incoming values and is updated, while B and C are inserted; the
                            // result is A, then B and C.
                            Update(entity, orderQuestionEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.OrdersQuestionsRepository.UpdateAll(entities)
                            .ConfigureAwait(false);

                        orderQuestionEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    await _context.OrdersQuestionsRepository
                        .InsertAllAsync(orderQuestionEntities)
                        .ConfigureAwait(false);

                    entities.AddRange(orderQuestionEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Copies every field except Id onto the loaded entity; a null value leaves it unchanged.
        /// </summary>
        private void Update(OrderQuestionEntity entity, OrderQuestionEntity value)
        {
            if (value == null)
                return;

            entity.OrderId = value.OrderId;
            entity.Answer = value.Answer;
            entity.Question = value.Question;
            entity.ExtId = value.ExtId;
            entity.InfoOnly = value.InfoOnly;
        }
    }
}
