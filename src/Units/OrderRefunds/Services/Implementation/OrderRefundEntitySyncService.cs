/*
 * Synchronizes order refund records with the data context's OrderRefundsRepository, either
 * deleting them by id or upserting a batch. An upsert loads the stored records whose ids match,
 * copies incoming values onto them, saves them, and inserts the rest. All three public methods
 * share one SemaphoreSlim, so on one instance they run one at a time, and each releases it in a
 * finally block even if the repository throws. The two upsert variants differ only in how they
 * handle Updated, and both remove matched entries from the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.OrderRefunds.Entities;
using welbeTra.Core.Units.OrderRefunds.Services.Abstractions;

namespace welbeTra.Core.Units.OrderRefunds.Services.Implementation
{
    internal class OrderRefundEntitySyncService : IOrderRefundEntitySyncService

    {
        private readonly IDataContextService _context;

        /// <summary>
        /// An initial count of 1 makes this an async-friendly mutual-exclusion lock that stays held
        /// across the awaits inside each critical section.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _blocker = new System.Threading.SemaphoreSlim(1);

        public OrderRefundEntitySyncService(IDataContextService context)
        {
            this._context = context;
        }

        public async Task Delete(List<string> orderRefundsIds)
        {
            await this._blocker.WaitAsync();
            try
            {
                // A null or empty list skips the repository call and returns without error.
                if (orderRefundsIds != null && orderRefundsIds.Any())
                {
                    await this._context.OrderRefundsRepository.DeleteAsync(
                        x => orderRefundsIds.Contains(x.Id));
                }
            }
            finally
            {
                this._blocker.Release();
            }
        }

        public async Task<List<OrderRefundEntity>> InsertOrUpdate(List<OrderRefundEntity> orderRefundEntities)
        {
            await this._blocker.WaitAsync();

            try
            {
                List<OrderRefundEntity> entities = new List<OrderRefundEntity>();
                if (orderRefundEntities != null && orderRefundEntities.Any())
                {
                    var ids = orderRefundEntities.Select(x => x.Id);
                    // Only ids already stored come back, and these loaded objects are what get
                    // modified and returned, not the caller's instances.
                    entities = await this._context.OrderRefundsRepository.GetAll(x => ids.Contains(x.Id)).ConfigureAwait(false);

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // If the input holds the same id twice, only the first occurrence's
                            // values are copied.
                            this.Update(entity, orderRefundEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await this._context.OrderRefundsRepository.UpdateAll(entities);

                        // Strips matched items from the caller's list so only new ids remain for
                        // insertion; e.g. input [A, B] with A stored leaves [B], and the method
                        // returns [stored A, B].
                        orderRefundEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }


                    // Runs even when nothing matched, inserting the whole input; if every item
                    // matched, the list is empty at this point.
                    await this._context.OrderRefundsRepository.InsertAllAsync(orderRefundEntities).ConfigureAwait(false);
                    entities.AddRange(orderRefundEntities);
                }

                return entities;
            }
            finally
            {
                this._blocker.Release();
            }        
        }


        public async Task<List<OrderRefundEntity>> InsertOrUpdateWithoutTime(List<OrderRefundEntity> orderRefundEntities)
        {
            await this._blocker.WaitAsync();

            try
            {
                List<OrderRefundEntity> entities = new List<OrderRefundEntity>();
                if (orderRefundEntities != null && orderRefundEntities.Any())
                {
                    var ids = orderRefundEntities.Select(x => x.Id);
                    entities = await this._context.OrderRefundsRepository.GetAll(x => ids.Contains(x.Id)).ConfigureAwait(false);

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // Unlike Update, this leaves each stored record's Updated value
                            // unchanged.
                            this.UpdateWithoutType(entity, orderRefundEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await this._context.OrderRefundsRepository.UpdateAll(entities);

                        orderRefundEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // Applied only after matched items were removed, so just the newly inserted
                    // records get Updated set to 0.
                    this.ResetUpdatedTime(orderRefundEntities);
                    await this._context.OrderRefundsRepository.InsertAllAsync(orderRefundEntities).ConfigureAwait(false);
                    entities.AddRange(orderRefundEntities);
                }

                return entities;
            }
            finally
            {
                this._blocker.Release();
            }
        }

        private void ResetUpdatedTime(List<OrderRefundEntity> entities)
        {
            foreach (var entity in entities)
            {
                entity.Updated = 0;
            }
        }

        #region Private methods

        private void UpdateWithoutType(OrderRefundEntity entity, OrderRefundEntity value)
        {
            // An input id with no stored match never reaches here, but a null value leaves the
            // stored entity untouched.
            if (value == null)
                return;

            entity.Amount = value.Amount;
            entity.CreationDate = value.CreationDate;
            entity.CreatorId = value.CreatorId;
            entity.OrderId = value.OrderId;
            entity.PaymentId = value.PaymentId;
            entity.Comment = value.Comment;
        }

        private void Update(OrderRefundEntity entity, OrderRefundEntity value)
        {
            if (value == null)
                return;

            entity.Amount = value.Amount;
            entity.CreationDate = value.CreationDate;
            entity.CreatorId = value.CreatorId;
            entity.OrderId = value.OrderId;
            entity.PaymentId = value.PaymentId;
            entity.Comment = value.Comment;
            // This is the only field Update copies that UpdateWithoutType does not.
            entity.Updated = value.Updated;
        }
        #endregion
    }
}
