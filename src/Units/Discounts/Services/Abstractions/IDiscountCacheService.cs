/*
 * Local discount reads: paged lists and searches return DiscountView, and single lookups return an
 * entity or a view. Department links, order discounts and report rows each come back as their own
 * types.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Entities;
using welbeTra.Core.Units.Discounts.Enums;

namespace welbeTra.Core.Units.Discounts.Services.Abstractions
{
    public interface IDiscountCacheService
    {
        Task<List<DiscountView>> GetDiscounts(int count, int offset);

        Task<DiscountEntity> GetDiscount(string discountId);

        Task<DiscountView> GetDiscountView(string discountId);

        Task<List<DiscountView>> GetDiscountsForDepartment(string departmentId);

        /// <summary>
        /// discountType defaults to Default and isActive defaults to null, so callers may leave out
        /// either filter.
        /// </summary>
        Task<List<DiscountView>> SearchDiscounts(string query, int count, int offset, DiscountTypeEnum discountType = DiscountTypeEnum.Default, bool? isActive = null);
        Task<List<DiscountDepartmentEntity>> GetDiscountDepartments(string discountId);

        /// <summary>
        /// Needs a department id and a DateTime supplied by the caller, and returns
        /// OrderDiscountView rows rather than DiscountView.
        /// </summary>
        Task<List<OrderDiscountView>> GetDiscountsForOrder(string departmentId, DateTime currentDateTime);

        Task<OrderDiscountView> GetOrderDiscount(string discountId);

        /// <summary>
        /// Получение скидки для отчета
        /// </summary>
        Task<List<ReportDiscountView>> GetDiscountsForReport(IEnumerable<string> departmentIds);
    }
}
