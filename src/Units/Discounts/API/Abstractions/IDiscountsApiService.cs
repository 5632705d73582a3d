/*
 * Remote discount API: fetch discounts updated since a timestamp or by a list of ids, and add or
 * edit one Discount. Each call is wrapped in TryApiResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Discounts.DTO;
using welbeTra.Core.Units.Discounts.Models;

namespace welbeTra.Core.Units.Discounts.API.Abstractions
{
    public interface IDiscountsApiService
    {
        Task<TryApiResult<GetDiscountsResponse>> GetUpdatedDiscounts(long updatedTimestamp);

        Task<TryApiResult<GetDiscountsResponse>> GetDiscounts(List<string> ids);

        Task<TryApiResult<AddEditDiscountResponse>> AddDiscount(Discount discountData);

        Task<TryApiResult<AddEditDiscountResponse>> EditDiscount(Discount discountData);
    }
}
