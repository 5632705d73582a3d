/*
 * Keeps the stored links between discounts and services in step through the data context's
 * DiscountServicesRepository: it deletes links by discount or by pair, adds one or many, and
 * replaces all links of the discounts in a batch. Every public method waits on one shared
 * semaphore and releases it in a finally block. As a result, on one instance these repository
 * calls run one at a time, and a thrown error still frees the lock. Null or empty input makes each
 * method do nothing.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Discounts.Entities;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Discounts.Services.Implementation
{
    /// <summary>
    /// Provide sync service for the DiscountService entity
    /// </summary>
    internal class DiscountServiceEntitySyncService : IDiscountServiceEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// Initial count 1 lets a single caller in at a time; the semaphore belongs to the
        /// instance, so separate instances do not exclude each other.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        /// <summary>
        /// Default class constructor
        /// </summary>
        /// <param name="context">Data context service</param>
        public DiscountServiceEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> discountIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // A null or empty list skips the repository call entirely.
                if (discountIds != null && discountIds.Any())
                    await _context.DiscountServicesRepository.DeleteAsync(x => discountIds.Contains(x.DiscountId));
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <inheritdoc />
        public async Task DeleteServiceFromDiscount(string discountId, string serviceId)
        {
            await _blocker.WaitAsync();
            try
            {
                // Both ids must be non-empty; otherwise nothing is deleted.
                if (!string.IsNullOrEmpty(serviceId) && !string.IsNullOrEmpty(discountId))
                    await _context.DiscountServicesRepository.DeleteAsync(x => x.DiscountId == discountId && x.ServiceId == serviceId);
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <inheritdoc />
        public async Task InsertDiscountService(DiscountServiceEntity discountServiceEntity)
        {
            await _blocker.WaitAsync();
            try
            {
                if (discountServiceEntity != null)
                {
                    // Looks up the existing link by the discount and service pair, so an already
                    // stored pair is left untouched instead of being overwritten by
                    // InsertOrReplaceAsync.
                    var discountService = await _context.DiscountServicesRepository
                        .Get(x => x.DiscountId == discountServiceEntity.DiscountId && x.ServiceId == discountServiceEntity.ServiceId);

                    if (discountService == null)
                        await _context.DiscountServicesRepository.InsertOrReplaceAsync(discountServiceEntity);
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <inheritdoc />
        public async Task InsertDiscountServices(List<DiscountServiceEntity> discountServiceEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                // Unlike the single insert, no existing-pair check is made here before inserting.
                if (discountServiceEntities != null && discountServiceEntities.Any())
                    await _context.DiscountServicesRepository.InsertAllAsync(discountServiceEntities);
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <inheritdoc />
        public async Task ReplaceDiscountServices(List<DiscountServiceEntity> discountServiceEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                if (discountServiceEntities != null && discountServiceEntities.Any())
                {
                    // Example: entities for discounts A, A and B delete every stored row of A and
                    // B, then insert all three entities; repeated ids do no harm.
                    var ids = discountServiceEntities.Select(x => x.DiscountId);
                    await _context.DiscountServicesRepository.DeleteAsync(x => ids.Contains(x.DiscountId));
                    // Runs after the delete, so the new rows are not removed by it.
                    await _context.DiscountServicesRepository.InsertAllAsync(discountServiceEntities);
                }
            }
            finally
            {
                _blocker.Release();
            }
        }
    }
}
