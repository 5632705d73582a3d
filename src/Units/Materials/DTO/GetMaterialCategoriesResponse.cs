/*
 * JSON shape whose material_categories array Newtonsoft.Json reads into MaterialCategory objects,
 * exposed as a sequence.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Materials.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Materials.DTO
{
	public class GetMaterialCategoriesResponse
	{
		[JsonProperty(PropertyName = "material_categories")]
		public IEnumerable<MaterialCategory> MaterialCategories; 
	}
}
