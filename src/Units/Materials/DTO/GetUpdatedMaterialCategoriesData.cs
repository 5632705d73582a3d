/*
 * JSON request payload sending a last_updated_after stamp from the constructor, with count preset
 * to AppSettings.DefaultPageSize unless changed after construction.
 */
using welbeTra.Core.Settings;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Materials.DTO
{
	public class GetUpdatedMaterialCategoriesData
	{
		[JsonProperty(PropertyName = "last_updated_after")]
		public long LastUpdatedAfter;

		[JsonProperty(PropertyName = "count")]
		public int PageSize = AppSettings.DefaultPageSize;

		public GetUpdatedMaterialCategoriesData(long lastUpdatedAfter)
		{
			LastUpdatedAfter = lastUpdatedAfter;
		}
	}
}
