/*
 * JSON shape whose materials array Newtonsoft.Json reads into Material objects, exposed as a
 * sequence.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Materials.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Materials.DTO
{
	public class GetMaterialsResponse
	{
		[JsonProperty(PropertyName = "materials")]
		public IEnumerable<Material> Materials; 
	}
}
