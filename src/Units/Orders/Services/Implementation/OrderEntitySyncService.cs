/*
 * Reconciles incoming order entities with the orders repository: stored rows matching incoming ids
 * are fetched, overwritten field by field and saved, and the remaining entities are inserted.
 * Every public method holds one shared single-slot semaphore, so on one instance deletes and
 * upserts run strictly one at a time. The two upsert paths differ only in timestamps:
 * InsertOrUpdate copies LastUpdated from the incoming data, while InsertOrUpdateWithoutTime keeps
 * the stored LastUpdated and zeroes it on new rows before inserting. Both return the updated
 * stored entities followed by the inserted ones.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    internal class OrderEntitySyncService : IOrderEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// Initial count 1 makes this a mutual-exclusion lock for this instance only. It is not
        /// re-entrant, so a public method that called another public method would wait on itself
        /// forever.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public OrderEntitySyncService(IDataContextService context)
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
                    await _context.OrdersRepository.DeleteAsync(x => orderIds.Contains(x.Id));
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<OrderEntity>> InsertOrUpdateWithoutTime(List<OrderEntity> orderEntities)
        {

            await _blocker.WaitAsync();

            try
            {
                // Stays empty and is returned as is when the input is null or empty.
                var e = new List<OrderEntity>();

                if (orderEntities != null && orderEntities.Any())
                {

                    var orderIds = orderEntities.Select(x => x.Id);


                    // Ids are split into batches of 999 so that no single Contains filter carries
                    // more than 999 ids. For example, 2500 ids become queries of 999, 999 and 502
                    // that run concurrently, and their results are flattened into one list.
                    e = (await Task.WhenAll(orderIds.Batch(999).Select(x => _context.OrdersRepository.GetAll(y => x.Contains(y.Id))))).SelectMany(d => d).ToList();

                    if (e.Any())
                    {
                        foreach (var entity in e )
                        {
                            // FirstOrDefault takes the first incoming entity with this id, so
                            // later duplicates in the input are ignored here.
                            UpdateWithoutTime(entity, orderEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }



                        await _context.OrdersRepository.UpdateAll(e);

                        // Mutates the caller's list: every incoming entity whose id was found is
                        // removed, duplicates included, so only new orders remain for insertion.
                        orderEntities.RemoveAll(x => e.Any(y => y.Id == x.Id));
                    }

                    // Only new rows get LastUpdated set to 0, because UpdateWithoutTime leaves the
                    // stored value of updated rows untouched.
                    ResetUpdatedTime(orderEntities);

                    await _context.OrdersRepository.InsertAllAsync(orderEntities).ConfigureAwait(false);

                    // Inserted items are the caller's own instances, appended after the updated
                    // stored ones.
                    e.AddRange(orderEntities);
                }

                return e;
            }
            finally
            {
                _blocker.Release();
            }
        }


        public async Task<List<OrderEntity>> InsertOrUpdate(List<OrderEntity> orderEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var e = new List<OrderEntity>();
                if (orderEntities != null && orderEntities.Any())
                {
                    var orderIds = orderEntities.Select(x => x.Id);
                    e = (await Task.WhenAll(orderIds.Batch(999).Select(x => _context.OrdersRepository.GetAll(y => x.Contains(y.Id))))).SelectMany(d => d).ToList();

                    if (e.Any())
                    {
                        foreach (var entity in e)
                        {
                            Update(entity, orderEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.OrdersRepository.UpdateAll(e);

                        orderEntities.RemoveAll(x => e.Any(y => y.Id == x.Id));
                    }

                    // New rows keep whatever LastUpdated the caller supplied, since this path does
                    // no reset.
                    await _context.OrdersRepository.InsertAllAsync(orderEntities).ConfigureAwait(false);

                    e.AddRange(orderEntities);
                }
                return e;
            }
            finally
            {
                _blocker.Release();
            }
        }

        private void ResetUpdatedTime(List<OrderEntity> orders)
        {
            foreach (var order in orders)
            {
                order.LastUpdated = 0;
            }
        }

        /// <summary>
        /// Overwrites every listed field, LastUpdated included, but never Id. A null value, meaning
        /// no matching incoming entity, leaves the stored entity unchanged.
        /// </summary>
        private void Update(OrderEntity entity, OrderEntity value)
        {
            if (value == null)
                return;

            entity.DepartmentId = value.DepartmentId;
            entity.CreatorId = value.CreatorId;
            entity.ResponsibleUserId = value.ResponsibleUserId;
            entity.Status = value.Status;
            entity.CreationDateTime = value.CreationDateTime;
            entity.ExecutionDateTime = value.ExecutionDateTime;
            entity.WebCode = value.WebCode;
            entity.OrderType = value.OrderType;
            entity.Barcode = value.Barcode;
            entity.DiscountId = value.DiscountId;
            entity.DiscountNumber = value.DiscountNumber;
            entity.PatientId = value.PatientId;
            entity.DoctorId = value.DoctorId;
            entity.Comment = value.Comment;
            entity.Amount = value.Amount;
            entity.WorkingDays = value.WorkingDays;
            entity.PaymentId = value.PaymentId;
            entity.Price = value.Price;
            entity.DiscountAmount = value.DiscountAmount;
            entity.RefundType = value.RefundType;
            entity.LastUpdated = value.LastUpdated;
            entity.SubstanceType = value.SubstanceType;
            entity.CreatorFullName = value.CreatorFullName;
        }

        /// <summary>
        /// Copies the same fields as Update except LastUpdated, so a field added to one method must
        /// also be added to the other.
        /// </summary>
        private void UpdateWithoutTime(OrderEntity entity, OrderEntity value)
        {
            if (value == null)
                return;

            entity.DepartmentId = value.DepartmentId;
            entity.CreatorId = value.CreatorId;
            entity.ResponsibleUserId = value.ResponsibleUserId;
            entity.Status = value.Status;
            entity.CreationDateTime = value.CreationDateTime;
            entity.ExecutionDateTime = value.ExecutionDateTime;
            entity.WebCode = value.WebCode;
            entity.OrderType = value.OrderType;
            entity.Barcode = value.Barcode;
            entity.DiscountId = value.DiscountId;
            entity.DiscountNumber = value.DiscountNumber;
            entity.PatientId = value.PatientId;
            entity.DoctorId = value.DoctorId;
            entity.Comment = value.Comment;
            entity.Amount = value.Amount;
            entity.WorkingDays = value.WorkingDays;
            entity.PaymentId = value.PaymentId;
            entity.Price = value.Price;
            entity.DiscountAmount = value.DiscountAmount;
            entity.RefundType = value.RefundType;
            entity.SubstanceType = value.SubstanceType;
            entity.CreatorFullName = value.CreatorFullName;
        }
    }
}
