/*
 * JSON shape of one material category; its updated key maps to LastUpdated, which the mapper
 * copies unchanged into MaterialCategoryEntity.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Materials.Models
{
	public class MaterialCategory
	{
		[JsonProperty(PropertyName = "id")]
		public string Id;

		[JsonProperty(PropertyName = "name")]
		public string Name;
		
		[JsonProperty(PropertyName = "type")]
		public int Type;

		[JsonProperty(PropertyName = "can_edit")]
		public bool CanEdit;

		[JsonProperty(PropertyName = "updated")]
		public long LastUpdated;
	}
}
