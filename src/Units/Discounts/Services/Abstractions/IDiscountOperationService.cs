/*
 * Create and update a discount from a Discount model, each returning a TryResult holding a string.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Discounts.Models;
using welbeTra.Core.Units.Services.DbViews;

namespace welbeTra.Core.Units.Discounts.Services.Abstractions
{
    public interface IDiscountOperationService
    {
        Task<TryResult<string>> CreateDiscount(Discount discountData);

        Task<TryResult<string>> UpdateDiscount(Discount discountData);
    }
}
