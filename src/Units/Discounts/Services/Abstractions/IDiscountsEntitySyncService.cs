/*
 * Bulk write contract for discount entities: delete by a list of discount ids, and two upserts
 * that each take and return a list of entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Discounts.Entities;

namespace welbeTra.Core.Units.Discounts.Services.Abstractions
{
    public interface IDiscountsEntitySyncService
    {
        Task Delete(List<string> discountIds);
        Task<List<DiscountEntity>> InsertOrUpdate(List<DiscountEntity> discountEntities);
        Task<List<DiscountEntity>> InsertOrUpdateWithoutTime(List<DiscountEntity> discountEntities);
    }
}
