/*
 * Request body for listing callouts. The timestamp is sent as last_updated_after, and count starts
 * at AppSettings.DefaultPageSize unless reassigned.
 */
using welbeTra.Core.Settings;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
	public class GetCalloutsData
	{
		[JsonProperty(PropertyName = "last_updated_after")]
		public long Timestamp;

		[JsonProperty(PropertyName = "count")]
		public int PageSize = AppSettings.DefaultPageSize;

		public GetCalloutsData(long timestamp)
		{
			Timestamp = timestamp;
        }
	}
}
