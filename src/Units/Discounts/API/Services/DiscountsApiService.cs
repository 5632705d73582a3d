/*
 * Sends discount requests to the server through the injected private REST service, with one method
 * per operation. Each method builds a request body and passes it to TryPostAsync together with the
 * literal 309 as a string and a command name from DiscountsApiCommand. It returns that task
 * without awaiting it, so the caller awaits the TryApiResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Discounts.API.Abstractions;
using welbeTra.Core.Units.Discounts.DTO;
using welbeTra.Core.Units.Discounts.Models;

namespace welbeTra.Core.Units.Discounts.API.Services
{
	public class DiscountsApiService : IDiscountsApiService
	{
		private readonly IPrivateRestApiService _privateRestApiService;

		public DiscountsApiService(IPrivateRestApiService privateRestApiService)
		{
			_privateRestApiService = privateRestApiService;
		}

		/// <summary>
		/// Asks for discounts changed after updatedTimestamp; the body also carries a page size
		/// (see GetUpdatedDiscountsData).
		/// </summary>
		public Task<TryApiResult<GetDiscountsResponse>> GetUpdatedDiscounts(long updatedTimestamp)
		{
			return _privateRestApiService.TryPostAsync<GetUpdatedDiscountsData, GetDiscountsResponse>(
				new GetUpdatedDiscountsData(updatedTimestamp),
				309.ToString(),
				DiscountsApiCommand.GetUpdatedDiscounts.Name
				);
		}

		/// <summary>
		/// Fetches discounts by id; the list is sent as given, under the JSON key ids.
		/// </summary>
		public Task<TryApiResult<GetDiscountsResponse>> GetDiscounts(List<string> ids)
		{
			return _privateRestApiService.TryPostAsync<GetDiscountsData, GetDiscountsResponse>(
				new GetDiscountsData(ids),
				309.ToString(),
				DiscountsApiCommand.GetDiscounts.Name
				);
		}

		/// <summary>
		/// AddDiscount and EditDiscount post the same Discount body and expect the same response
		/// type; they differ only in the command name they pass.
		/// </summary>
		public Task<TryApiResult<AddEditDiscountResponse>> AddDiscount(Discount discountData)
		{
			return _privateRestApiService.TryPostAsync<Discount, AddEditDiscountResponse>(
				discountData,
				309.ToString(),
				DiscountsApiCommand.AddDiscount.Name
				);
		}

		public Task<TryApiResult<AddEditDiscountResponse>> EditDiscount(Discount discountData)
		{
			return _privateRestApiService.TryPostAsync<Discount, AddEditDiscountResponse>(
				discountData,
				309.ToString(),
				DiscountsApiCommand.EditDiscount.Name
				);
		}
	}
}
