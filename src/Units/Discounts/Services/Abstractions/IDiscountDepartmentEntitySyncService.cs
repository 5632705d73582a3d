/*
 * Write contract for discount department entities: delete by a list of discount ids, or replace
 * them with a new list. Neither method returns data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Discounts.Entities;

namespace welbeTra.Core.Units.Discounts.Services.Abstractions
{
    public interface IDiscountDepartmentEntitySyncService
    {
        Task Delete(List<string> discountIds);
        Task ReplaceDiscountDepartments(List<DiscountDepartmentEntity> discountDepartmentEntities);
    }
}
