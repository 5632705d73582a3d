/*
 * JSON shape whose id and last_updated keys Newtonsoft.Json reads into Id and LastUpdated.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Materials.DTO
{
	public class AddEditMaterialCategoryResponse
	{
		[JsonProperty(PropertyName = "id")]
		public string Id;

		[JsonProperty(PropertyName = "last_updated")]
		public long LastUpdated;
	}
}
