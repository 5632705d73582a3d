/*
 * JSON request payload with a last_updated_after stamp and count preset to
 * AppSettings.DefaultPageSize, the same setting MaterialsSyncService checks page sizes against.
 */
using welbeTra.Core.Settings;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Materials.DTO
{
	public class GetUpdatedMaterialsData
	{
		[JsonProperty(PropertyName = "last_updated_after")]
		public long LastUpdatedAfter;

		[JsonProperty(PropertyName = "count")]
		public int PageSize = AppSettings.DefaultPageSize;

		public GetUpdatedMaterialsData(long lastUpdatedAfter)
		{
			LastUpdatedAfter = lastUpdatedAfter;
		}
	}
}
