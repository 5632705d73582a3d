/*
 * Fetches the services linked to one discount by running a fixed SQL query through the injected
 * data context's query wrapper, with each row mapped to ServiceView; nothing is held in this class
 * between calls, so every call queries again.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Services;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Services.DbViews;

namespace welbeTra.Core.Units.Discounts.Services.Implementation
{
	internal class DiscountServiceCacheService : IDiscountServiceCacheService
	{
		readonly IDataContextService _dataContextService;

		/// <summary>
		/// The WHERE filter on discountServices drops services with no link row, so only category
		/// stays optional and Category and CategoryId can be null.
		/// </summary>
		const string _getServicesForDiscountQuery = @"SELECT 
                service.Id as Id, 
                service.Name as Name,
                service.Code as Code,
                service.DefaultPrice as Price,
                service.IsActive as IsActive,
                category.Name as Category,
                category.Id as CategoryId
            FROM Services service 
            LEFT JOIN DiscountServices discountServices ON (discountServices.ServiceId = service.Id)
            LEFT JOIN ServiceCategories category ON (category.Id = service.CategoryId) 
            WHERE discountServices.DiscountId = ?";

		public DiscountServiceCacheService (IDataContextService dataContextService)
		{
			_dataContextService = dataContextService;
		}

		public Task<List<ServiceView>> GetServicesForDiscount (string discountId)
		{
			// discountId is passed as the value for the query's single ? placeholder.
			return _dataContextService.QueryWrapper.QueryAsync<ServiceView> (_getServicesForDiscountQuery, discountId);
		}
	}
}
