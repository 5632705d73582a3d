/*
 * Request body for fetching discounts changed after a timestamp, a page at a time.
 */
using Newtonsoft.Json;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Units.Discounts.DTO
{
	public class GetUpdatedDiscountsData
	{
		[JsonProperty(PropertyName = "last_updated_after")]
		public long LastUpdatedAfter;

		/// <summary>
		/// The initializer runs before the constructor body, so count is
		/// AppSettings.DefaultPageSize unless it is set afterwards.
		/// </summary>
		[JsonProperty(PropertyName = "count")]
		public int PageSize = AppSettings.DefaultPageSize;

		public GetUpdatedDiscountsData(long lastUpdatedAfter)
		{
			LastUpdatedAfter = lastUpdatedAfter;
		}
	}
}
