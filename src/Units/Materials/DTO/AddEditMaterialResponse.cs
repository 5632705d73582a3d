/*
 * JSON shape whose id and updated keys land in Id and LastUpdated.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Materials.DTO
{
	public class AddEditMaterialResponse
	{
		[JsonProperty(PropertyName = "id")]
		public string Id;

		[JsonProperty(PropertyName = "updated")]
		public long LastUpdated;
	}
}
