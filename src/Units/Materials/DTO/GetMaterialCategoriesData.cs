/*
 * JSON payload that sends the ids list given to the constructor under the ids key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Materials.DTO
{
	public class GetMaterialCategoriesData
	{
		[JsonProperty(PropertyName = "ids")]
		public List<string> Ids;

		public GetMaterialCategoriesData(List<string> ids)
		{
			Ids = ids;
		}
	}
}
