/*
 * JSON shape of one material as Newtonsoft.Json reads it. The updated key fills LastUpdated, which
 * MaterialsSyncService uses as the starting stamp for the next page request.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Materials.Models
{
	public class Material
	{
		[JsonProperty(PropertyName = "id")]
		public string Id;

		[JsonProperty(PropertyName = "ext_id")]
		public string ExtId;

		[JsonProperty(PropertyName = "code")]
		public string Code;

		[JsonProperty(PropertyName = "name")]
		public string Name;

		[JsonProperty(PropertyName = "description")]
		public string Description;
		
		[JsonProperty(PropertyName = "color")]
		public string Color;
		
		[JsonProperty(PropertyName = "category_id")]
		public string CategoryId;
		
		[JsonProperty(PropertyName = "is_active")]
		public bool IsActive;

		[JsonProperty(PropertyName = "updated")]
		public long LastUpdated;
	}
}
