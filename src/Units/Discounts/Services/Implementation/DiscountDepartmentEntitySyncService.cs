/*
 * Keeps the discount-to-department link table in step with incoming data, either by deleting every
 * link of the given discounts or by swapping them for a new set. Both operations hold one shared
 * semaphore, so within an instance they run one at a time.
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
    internal class DiscountDepartmentEntitySyncService : IDiscountDepartmentEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// Allows one holder at a time. Each method releases it in finally, so a failed repository
        /// call does not block later calls.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public DiscountDepartmentEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> discountIds)
        {
            await _blocker.WaitAsync();

            try
            {
                // Null or empty input does nothing.
                if (discountIds?.Any() == true)
                {
                    await _context.DiscountDepartmensRepository.DeleteAsync(x => discountIds.Contains(x.DiscountId));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task ReplaceDiscountDepartments(List<DiscountDepartmentEntity> discountDepartmentEntities)
        {
            await _blocker.WaitAsync();

            try
            {
                if (discountDepartmentEntities?.Any() == true)
                {
                    // Clears every existing link of each discount that appears in the new set
                    // before inserting the set, so links missing from the set disappear. Discounts
                    // absent from the set keep their links. For example, entities for discount A
                    // with departments 1 and 2 replace whatever links A had.
                    var ids = discountDepartmentEntities.Select(x => x.DiscountId);
                    await _context.DiscountDepartmensRepository.DeleteAsync(x => ids.Contains(x.DiscountId));

                    await _context.DiscountDepartmensRepository.InsertAllAsync(discountDepartmentEntities);
                }
            }
            finally
            {
                _blocker.Release();
            }
        }
    }
}
