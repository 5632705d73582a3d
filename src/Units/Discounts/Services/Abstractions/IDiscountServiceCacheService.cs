/*
 * Returns the list of ServiceView rows from the services unit for one discount id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.DbViews;

namespace welbeTra.Core.Units.Discounts.Services.Abstractions
{
    public interface IDiscountServiceCacheService
    {
        Task<List<ServiceView>> GetServicesForDiscount(string discountId);
    }
}
