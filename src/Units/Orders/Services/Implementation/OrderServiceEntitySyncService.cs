/*
 * Keeps order-service rows in the data store in step with incoming data. It can delete rows by
 * order id, or upsert a batch: rows already stored with a matching Id get the incoming fields
 * copied onto them and are updated, and the rest are inserted. Both public operations wait on one
 * semaphore with a count of one, so on the same instance they never run at the same time.
 */
using System.Collections.Generic;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Implementation {
    class OrderServiceEntitySyncService : IOrderServiceEntitySyncService {
        public OrderServiceEntitySyncService(IDataContextService context) {
            _context = context;
        }
        public async Task Delete(List<string> orderIds) {
            // The semaphore is released in the finally block, so a failing repository call cannot
            // leave it held.
            await _blocker.WaitAsync();
            try {
                // A null or empty list skips the delete entirely.
                if (orderIds != null && orderIds.Any()) {
                    await _context.OrdersServicesRepository.DeleteAsync(x => orderIds.Contains(x.OrderId));
                }
            }
            finally {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Copies every listed field except Id onto the stored entity; a null value leaves it
        /// unchanged.
        /// </summary>
        private void Update(OrderServiceEntity entity,OrderServiceEntity value) {
            if (value == null) return;
            entity.ServiceId = value.ServiceId;
            entity.OrderId = value.OrderId;
            entity.Price = value.Price;
            entity.Amount = value.Amount;
            entity.DiscountAmount = value.DiscountAmount;
            entity.IsDiscountAllowed = value.IsDiscountAllowed;
            entity.IsRefunded = value.IsRefunded;
            entity.OrderRefundId = value.OrderRefundId;
            entity.Questions = value.Questions;
            entity.WorkingDays = value.WorkingDays;
        }

        public async Task<List<OrderServiceEntity>> InsertOrUpdate(List<OrderServiceEntity> orderServiceEntities) {
            await _blocker.WaitAsync();
            try {
                var entities = new List<OrderServiceEntity>();
                if (orderServiceEntities != null && orderServiceEntities.Any()) {
                    var orderservicesIds = orderServiceEntities.Select(x => x.Id);

                    // Each id group produced by Batch(999) is looked up with its own GetAll, all
                    // awaited together, and the results are flattened below.
                    var results = await Task.WhenAll(orderservicesIds.Batch(999).Select(x => 
                        _context.OrdersServicesRepository.GetAll(y => x.Contains(y.Id))));

                    entities = results.SelectMany(d => d).ToList();

                    if (entities.Any()) {
                        foreach (var entity in entities) {
                            // If the input holds duplicate Ids, only the first match is copied
                            // onto the stored row.
                            Update(entity, orderServiceEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.OrdersServicesRepository.UpdateAll(entities);

                        // This mutates the caller's list, leaving only entries with no stored
                        // match, so duplicates of stored Ids are not inserted either.
                        orderServiceEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    await _context.OrdersServicesRepository.InsertAllAsync(orderServiceEntities).ConfigureAwait(false);

                    // The result lists the updated stored entities first, followed by the newly
                    // inserted ones from the caller's list.
                    entities.AddRange(orderServiceEntities);
                }
                return entities;
            }
            finally {
                _blocker.Release();
            }
        }

        #region Properties

        private readonly IDataContextService _context;
        /// <summary>
        /// Count of one, shared by Delete and InsertOrUpdate.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        #endregion
    }
}
