/*
 * Creates and updates discounts by calling the remote discounts API first and, only when that
 * succeeds, writing the discount and its department and service links into the local sync store.
 * Both methods follow the same order: API call, upsert of the discount entity, link writes, a read
 * of the cached discount view, then a notification through the internal hub. A failed API call
 * returns false with the API's error key and leaves local data untouched. Success returns true
 * with an empty string.
 */
using System.Threading.Tasks;
using welbeTra.Core.Units.Discounts.API.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.Discounts.Models;
using welbeTra.Core.Units.Discounts.Mappers;

namespace welbeTra.Core.Units.Discounts.Services.Implementation
{
	public class DiscountOperationService : IDiscountOperationService
	{
		private readonly ISyncDataContextService _syncDataContextService;
		private readonly IInternalNotificationHubService _internalNotificationHubService;
		private readonly IDiscountCacheService _discountCacheService;
		private readonly IDiscountsApiService _discountsApiService;

		public DiscountOperationService
		(
			ISyncDataContextService syncDataContextService,
			IInternalNotificationHubService internalNotificationHubService,
			IDiscountCacheService discountCacheService,
			IDiscountsApiService discountsApiService
		)
		{
			_syncDataContextService = syncDataContextService;
			_internalNotificationHubService = internalNotificationHubService;
			_discountCacheService = discountCacheService;
			_discountsApiService = discountsApiService;
		}

		public async Task<TryResult<string>> CreateDiscount(Discount discountData)
		{
			TryApiResult<DTO.AddEditDiscountResponse> discountResult = await _discountsApiService.AddDiscount(discountData);

			if (!discountResult.OperationSucceeded)
				return TryResult.Create<string>(false, discountResult.ErrorKey);

			// The server assigns the id. Writing it back onto the caller's Discount lets ToEntity
			// and the link mappers below carry it into every local row.
			string discountId = discountResult.Result.Id;
			discountData.Id = discountId;

			await _syncDataContextService.DiscountsEntitySyncService.InsertOrUpdateWithoutTime(new System.Collections.Generic.List<Entities.DiscountEntity> { discountData.ToEntity() });
			// On create, a null or empty list is skipped because `?.Count > 0` is false for null.
			// A new discount has no stored links to clear.
			if (discountData.DepartmentIds?.Count > 0)
			{
				await _syncDataContextService.DiscountDepartmentEntitySyncService.ReplaceDiscountDepartments(discountData.DepartmentIds.ToDiscountDepartmentEntities(discountId));
			}
			if (discountData.DiscountServicesIds?.Count > 0)
			{
				await _syncDataContextService.DiscountServiceEntitySyncService.ReplaceDiscountServices(discountData.DiscountServicesIds.ToEntities(discountId));
			}

			IInternalNotificationHubService internalService = _internalNotificationHubService;
			// The view is read only after all writes so the notification reflects the stored
			// discount together with its links.
			DbViews.DiscountView discountView = await _discountCacheService.GetDiscountView(discountId);
			internalService.DiscountsChanged(new[] { discountView });

			return TryResult.Create<string>(true, string.Empty);
		}

		public async Task<TryResult<string>> UpdateDiscount(Discount discountData)
		{
			// The local writes below key everything by discountData.Id, so the caller must supply
			// an existing id here.
			TryApiResult<DTO.AddEditDiscountResponse> discountResult = await _discountsApiService.EditDiscount(discountData);

			if (!discountResult.OperationSucceeded)
				return TryResult.Create<string>(false, discountResult.ErrorKey);

			await _syncDataContextService.DiscountsEntitySyncService.InsertOrUpdateWithoutTime(new System.Collections.Generic.List<Entities.DiscountEntity> { discountData.ToEntity() });
			// Unlike create, a null or empty list deletes the stored department links for this
			// discount id. Removing every department on edit therefore clears them locally;
			// otherwise the whole set is replaced.
			if (discountData.DepartmentIds == null || discountData.DepartmentIds.Count == 0)
			{
				await _syncDataContextService.DiscountDepartmentEntitySyncService.Delete(new System.Collections.Generic.List<string> { discountData.Id });
			}
			else
			{
				await _syncDataContextService.DiscountDepartmentEntitySyncService.ReplaceDiscountDepartments(discountData.DepartmentIds.ToDiscountDepartmentEntities(discountData.Id));
			}
			// Service links follow the same rule: a null or empty list deletes them, and any other
			// list replaces them.
			if (discountData.DiscountServicesIds == null || discountData.DiscountServicesIds.Count == 0)
			{
				await _syncDataContextService.DiscountServiceEntitySyncService.Delete(new System.Collections.Generic.List<string> { discountData.Id });
			}
			else
			{
				await _syncDataContextService.DiscountServiceEntitySyncService.ReplaceDiscountServices(discountData.DiscountServicesIds.ToEntities(discountData.Id));
			}

			// The single updated view is wrapped in an array, which is how changed discounts are
			// passed to DiscountsChanged.
			IInternalNotificationHubService internalService = _internalNotificationHubService;
			DbViews.DiscountView discountView = await _discountCacheService.GetDiscountView(discountData.Id);
			internalService.DiscountsChanged(new[] { discountView });

			return TryResult.Create<string>(true, string.Empty);
		}
	}
}
