/*
 * Write contract for discount service entities: bulk delete by discount ids, single or bulk
 * insert, and bulk replace. It can also remove one service from one discount, which needs both
 * ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Discounts.Entities;

namespace welbeTra.Core.Units.Discounts.Services.Abstractions
{
    public interface IDiscountServiceEntitySyncService
    {
        Task Delete(List<string> discountIds);
        Task InsertDiscountService(DiscountServiceEntity discountServiceEntity);
        Task ReplaceDiscountServices(List<DiscountServiceEntity> discountServiceEntities);
        Task InsertDiscountServices(List<DiscountServiceEntity> discountServiceEntities);
        Task DeleteServiceFromDiscount(string discountId, string serviceId);
    }
}
