/*
 * Reads discount data for lists, searches, orders and reports from the data context and writes
 * nothing. Single-record entity lookups go through the typed repositories. List and view queries
 * run raw SQL through QueryWrapper, with positional ? parameters bound in order. Several templates
 * carry a {0} slot that a method fills with string.Format before binding, so the parameter array
 * must match the ? marks left after formatting. The only state is the injected context.
 */
using welbeTra.Core.Common.Database.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Entities;
using welbeTra.Core.Units.Discounts.Enums;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.Units.Discounts.Services.Implementation
{
    internal class DiscountCacheService : IDiscountCacheService
    {
        private readonly IDataContextService _dataContextService;
        /// <summary>
        /// Pages active discounts by name under the UTF8CI collation. Sorting happens in the
        /// subquery before LIMIT/OFFSET, and the two ? take count, then offset.
        /// </summary>
        private readonly string DiscountsQuery = @"SELECT 
                discount.Id as Id, 
                discount.Name as Name,
                discount.Type as Type,
                discount.DateStart as DateStart,
                discount.DateEnd as DateEnd,
                discount.IsActive as IsActive
            FROM (SELECT * FROM Discounts ORDER BY Name collate UTF8CI) discount
			WHERE discount.IsActive = 1
            LIMIT ? OFFSET ?";

        private readonly string DiscountView = @"SELECT 
                discount.Id as Id, 
                discount.Name as Name,
                discount.Type as Type,
                discount.DateStart as DateStart,
                discount.DateEnd as DateEnd,
                discount.IsActive as IsActive
            FROM Discounts discount
            WHERE discount.Id = ?";

        /// <summary>
        /// Same columns as DiscountView plus Value, which the order-facing views need.
        /// </summary>
        private readonly string OrderDiscountView = @"SELECT
                discount.Id as Id,
                discount.Name as Name,
                discount.Type as Type,
                discount.DateStart as DateStart,
                discount.DateEnd as DateEnd,
                discount.Value as Value,
                discount.IsActive as IsActive
            FROM Discounts discount
            WHERE discount.Id = ?";

        /// <summary>
        /// {0} receives the condition built by SearchDiscounts. Unlike DiscountsQuery, this
        /// template has no fixed IsActive filter.
        /// </summary>
        private readonly string SearchDiscountsQuery = @"SELECT 
                discount.Id as Id, 
                discount.Name as Name,
                discount.Type as Type,
                discount.DateStart as DateStart,
                discount.DateEnd as DateEnd,
                discount.IsActive as IsActive
            FROM (SELECT * FROM Discounts WHERE {0} ORDER BY Name collate UTF8CI) discount
            LIMIT ? OFFSET ?";

        /// <summary>
        /// The WHERE on the joined department column drops discounts with no matching
        /// DiscountDepartments row, so the LEFT JOIN acts like an inner join. The result is neither
        /// filtered by IsActive nor paged.
        /// </summary>
        private readonly string DiscountsForDepartmentQuery = @"SELECT 
                discount.Id as Id,
                discount.Name as Name,
                discount.Type as Type,
                discount.DateStart as DateStart,
                discount.DateEnd as DateEnd,
                discount.IsActive as IsActive
            FROM (SELECT * FROM Discounts ORDER BY Name collate UTF8CI) discount
            LEFT JOIN DiscountDepartments discountdepartments ON (discountdepartments.DiscountId = discount.Id)
            WHERE discountdepartments.DepartmentId = ?";

        /// <summary>
        /// {0} receives the date clause from GetDiscountsForOrder. The surrounding parentheses stop
        /// that clause's ORs from bypassing the department and IsActive conditions, and GROUP BY
        /// returns each discount once.
        /// </summary>
        private readonly string DiscountsForOrderQuery = @"SELECT
                discount.Id as Id,
                discount.Name as Name,
                discount.Type as Type,
                discount.DateStart as DateStart,
                discount.DateEnd as DateEnd,
                discount.Value as Value,
                discount.IsActive as IsActive
            FROM Discounts discount
            LEFT JOIN DiscountDepartments discountdepartments ON (discountdepartments.DiscountId = discount.Id)
            WHERE discountdepartments.DepartmentId = ? AND ({0}) AND discount.IsActive = 1 
            GROUP BY discount.Id ORDER BY Name collate UTF8CI";

        /// <summary>
        /// {0} receives one ? per department id. GROUP BY yields each discount once even when it is
        /// linked to several of the listed departments.
        /// </summary>
        private readonly string DiscountsForReportQuery = @"SELECT 
                discount.Id as Id, 
                discount.Name as Name
              FROM Discounts discount
              LEFT JOIN DiscountDepartments discountdepartments ON (discountdepartments.DiscountId = discount.Id)
              WHERE discountdepartments.DepartmentId IN ({0}) AND discount.IsActive = 1
              GROUP BY discount.Id ORDER BY Name collate UTF8CI
                ";

        public DiscountCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<List<ReportDiscountView>> GetDiscountsForReport(IEnumerable<string> departmentIds) 
        {
            // Materialized once so that the placeholder count and the bound values come from the
            // same sequence. For example, ids a and b give "?,?", which makes IN (?,?) bound to a
            // and b.
            var idsList = departmentIds.ToList();
            var idsProcessed = string.Join(",", idsList.Select(x => "?"));
            return _dataContextService.QueryWrapper.QueryAsync<ReportDiscountView>(
                string.Format(DiscountsForReportQuery, idsProcessed), idsList.Cast<object>().ToArray());
        }

        public Task<DiscountEntity> GetDiscount(string discountId)
        {
            return _dataContextService.DiscountsRepository.Get(x => x.Id == discountId);
        }
        
        public Task<List<DiscountDepartmentEntity>> GetDiscountDepartments(string discountId)
        {
            return _dataContextService.DiscountDepartmensRepository.GetAll(x => x.DiscountId == discountId);
        }

        public Task<List<DiscountView>> GetDiscounts(int count, int offset)
        {
            // count binds to LIMIT and offset to OFFSET, in that order.
            return _dataContextService.QueryWrapper.QueryAsync<DiscountView>(DiscountsQuery, count, offset);
        }

        public async Task<DiscountView> GetDiscountView(string discountId)
        {
            var list = await _dataContextService.QueryWrapper.QueryAsync<DiscountView>(DiscountView, discountId);
            // Returns default when no row has that id.
            return list.FirstOrDefault();
        }

        public Task<List<DiscountView>> GetDiscountsForDepartment(string departmentId)
        {
            return _dataContextService.QueryWrapper.QueryAsync<DiscountView>(DiscountsForDepartmentQuery, departmentId);
        }

        public Task<List<OrderDiscountView>> GetDiscountsForOrder(string departmentId, DateTime currentDateTime)
        {
            // The moment is inlined as a quoted literal that SQLite's datetime() can parse rather
            // than bound as a parameter, so the only ? left is the department id.
            var currentDateTimeString = $"'{currentDateTime:yyyy-MM-dd HH:mm:ss}'";
            // Matches when now lies between DateStart and DateEnd, or, when one bound is missing,
            // when now is on the correct side of the bound that is present. Each CASE yields NULL
            // unless its IS NULL test holds.
            var datesFilterPart = $" datetime({currentDateTimeString}) BETWEEN datetime(discount.DateStart) AND datetime(discount.DateEnd) " +
                        $"OR CASE WHEN discount.DateStart IS NULL THEN datetime({currentDateTimeString}) <= datetime(discount.DateEnd) END " +
                        $"OR CASE WHEN discount.DateEnd IS NULL THEN datetime({currentDateTimeString}) >= datetime(discount.DateStart) END " +
                        $"OR CASE WHEN discount.DateEnd IS NULL AND discount.DateStart IS NULL THEN datetime({currentDateTimeString}) END";
            var query = string.Format(DiscountsForOrderQuery, datesFilterPart);
            return _dataContextService.QueryWrapper.QueryAsync<OrderDiscountView>(query, departmentId);
        }

        public async Task<OrderDiscountView> GetOrderDiscount(string discountId)
        {
            var result = await _dataContextService.QueryWrapper.QueryAsync<OrderDiscountView>(OrderDiscountView, discountId);
            return result.FirstOrDefault();
        }
        
        public Task<List<DiscountView>> SearchDiscounts(string query, int count, int offset, DiscountTypeEnum discountType = DiscountTypeEnum.Default, bool? isActive = null)
        {
            // A null query is treated as empty.
            query = query ?? string.Empty;
            // Each space-separated word becomes its own LIKE, joined with OR, so "big sale" finds
            // names containing either word. Repeated spaces produce no empty parts.
            var queryParts = query.SearchWords();
            var whereCondition = string.Join(" OR ", queryParts.Select(queryPart => "UPPER(Name) LIKE ?"));
            // Values line up with the LIKE marks. For example, "big sale" yields (UPPER(Name) LIKE
            // ? OR UPPER(Name) LIKE ?) bound to "%BIG%" and "%SALE%". Comparing both sides in
            // upper case makes the match ignore case.
            var parameters = queryParts.Select(queryPart => (object)$"%{queryPart.ToUpper()}%").ToList();
            
            // The parentheses keep the OR chain together, so the AND filters appended below apply
            // to all of its terms rather than only the last one.
            whereCondition = $"({whereCondition})";

            // Default means no type filter. The type and active filters are inlined as literals,
            // so they add no parameters.
            if (discountType != default(DiscountTypeEnum))
            {
                whereCondition += $" AND Type = '{(int)discountType}'";
            }

            if (isActive.HasValue)
            {
                whereCondition += $" AND IsActive = {(isActive.Value ? 1 : 0)}";
            }

            // Count and offset go last to match LIMIT ? OFFSET ? at the end of the template.
            parameters.Add(count);
            parameters.Add(offset);
            
            return _dataContextService.QueryWrapper.QueryAsync<DiscountView>(string.Format(SearchDiscountsQuery, whereCondition), parameters.ToArray());    
        }
    }
}
