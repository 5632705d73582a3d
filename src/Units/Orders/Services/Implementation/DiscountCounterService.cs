/*
 * Applies an order-level discount to order service lines, setting each line's Amount,
 * DiscountAmount and DiscountId in place. For each line, a department-level permission from the
 * cache service is checked first, and a false answer leaves the line at its price. Lines already
 * tagged with this discount, or with no discount to apply, are settled before the discount type
 * picks one of three rules: a percentage on listed services, a percentage on all but listed
 * services, or a fixed sum on listed services. The list method handles lines one at a time,
 * awaiting each before the next.
 */
using welbeTra.Core.Units.Discounts.Enums;
using welbeTra.Core.Units.Discounts.Models;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Services.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Implementation
{
    internal class DiscountCounterService : IDiscountCounterService
    {
        private readonly IDepartmentServiceInfoCacheService _departmentServiceInfoCacheService;

        public DiscountCounterService(IDepartmentServiceInfoCacheService departmentServiceInfoCacheService)
        {
            _departmentServiceInfoCacheService = departmentServiceInfoCacheService;
        }

        /// <summary>
        /// Only an explicit false from this check blocks the discount in
        /// CalculteOrderServiceDiscount; a null result is handled like true.
        /// </summary>
        private Task<bool?> CheckDepartmentDiscount(string departmentId, string serviceId)
        {
            return _departmentServiceInfoCacheService.IsDiscountAllowedForDepartmentService(departmentId, serviceId);
        }

        public async Task<List<OrderServicePOCO>> CalculateOrderServicesDiscount(OrderComplexDiscount discount, List<OrderServicePOCO> orderServices, string departmentId)
        {
            // A null or empty input yields a new empty list rather than null, so callers can
            // enumerate the result directly.
            if(orderServices == null || !orderServices.Any())
            {
                return new List<OrderServicePOCO>();
            }

            var list = new List<OrderServicePOCO>();
            // The returned list holds the same objects as the input, each changed in place and
            // then returned.
            foreach (var orderService in orderServices)
            {
                list.Add(await CalculteOrderServiceDiscount(discount, orderService, departmentId));
            }

            return list;
        }

        public async Task<OrderServicePOCO> CalculteOrderServiceDiscount(OrderComplexDiscount discount, OrderServicePOCO orderService, string departmentId)
        {
            var isDiscountAllowedByDepartmentService = await CheckDepartmentDiscount(departmentId, orderService.ServiceId);

            // Comparing to false lets a null answer fall through to the checks below. The stored
            // DiscountAmount and DiscountId are left as they were on this path.
            if (isDiscountAllowedByDepartmentService == false)
            {
                orderService.Amount = orderService.Price;
                return orderService;
            }

            // Already carrying this discount: keep the stored amount unless it is zero with no
            // discount taken, so a second pass does not recompute. This also matches when both ids are null, e.g. no
            // discount and no prior discount.
            if (orderService.DiscountId == discount?.Discount?.Id)
            {
                // Example: Price 150 with Amount 0 and DiscountAmount 0 gives Amount 150, while a
                // stored Amount of 120 stays 120.
                orderService.Amount = orderService.Amount == 0 && orderService.DiscountAmount == 0 ? orderService.Price : orderService.Amount;
                return orderService;
            }

            // Reached only when the line's DiscountId differs from the current discount id.
            // Copying the id here makes the next pass take the early return above.
            if (discount?.Discount == null || !orderService.IsDiscountAllowed)
            {
                orderService.DiscountAmount = 0;
                orderService.Amount = orderService.Price;
                orderService.DiscountId = discount?.Discount?.Id;

                return orderService;
            }

            // Any type other than the three handled returns the line unchanged.
            switch (discount.Discount.Type)
            {
                case DiscountTypeEnum.PercentInclude:
                    return PercentIncludeDiscountInteraction(discount, orderService);
                case DiscountTypeEnum.PercentExclude:
                    return PercentExcludeDiscountInteraction(discount, orderService);
                case DiscountTypeEnum.SumInclude:
                    return SumIncludeDiscountInteraction(discount, orderService);
                default:
                    return orderService;
            }
        }

        private OrderServicePOCO PercentIncludeDiscountInteraction(OrderComplexDiscount discount, OrderServicePOCO orderService)
        {
            // Lines whose service is not in ServiceIds go back to full price and lose the discount
            // id.
            if (!discount.ServiceIds.Contains(orderService.ServiceId))
            {
                orderService.DiscountAmount = 0;
                orderService.Amount = orderService.Price;
                orderService.DiscountId = null;

                return orderService;
            }

            // Example: Price 200 and Value 15 give 30.00 off and Amount 170. Rounding to two
            // decimals happens before the subtraction, so Amount plus DiscountAmount equals Price.
            var discountedValue = Math.Round(orderService.Price * discount.Discount.Value / 100d, 2);

            orderService.Amount = orderService.Price - discountedValue;
            orderService.DiscountAmount = discountedValue;
            orderService.DiscountId = discount?.Discount?.Id;

            return orderService;
        }

        private OrderServicePOCO PercentExcludeDiscountInteraction(OrderComplexDiscount discount, OrderServicePOCO orderService)
        {
            // This is the inverse of the include rule: listed services are reset to full price,
            // and every other service gets the percentage.
            if (discount.ServiceIds.Contains(orderService.ServiceId))
            {
                orderService.Amount = orderService.Price;
                orderService.DiscountAmount = 0;
                orderService.DiscountId = null;

                return orderService;
            }

            var discountedValue = Math.Round(orderService.Price * discount.Discount.Value / 100d, 2);

            orderService.Amount = orderService.Price - discountedValue;
            orderService.DiscountAmount = discountedValue;
            orderService.DiscountId = discount?.Discount?.Id;

            return orderService;
        }

        private OrderServicePOCO SumIncludeDiscountInteraction(OrderComplexDiscount discount, OrderServicePOCO orderService)
        {
            if (!discount.ServiceIds.Contains(orderService.ServiceId))
            {
                orderService.DiscountAmount = 0;
                orderService.Amount = orderService.Price;
                orderService.DiscountId = null;
                return orderService;
            }

            // Here Value is the final price, not an amount off. Price 500 and Value 350 give
            // Amount 350 and DiscountAmount 150.
            orderService.Amount = discount.Discount.Value;
            orderService.DiscountAmount = orderService.Price - discount.Discount.Value;
            orderService.DiscountId = discount?.Discount?.Id;

            return orderService;
        }
    }
}
