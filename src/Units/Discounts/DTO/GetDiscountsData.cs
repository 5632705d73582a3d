/*
 * Request body naming the discounts to fetch, serialized as an ids array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Discounts.DTO
{
	public class GetDiscountsData
	{
		[JsonProperty(PropertyName = "ids")]
		public List<string> Ids;

		public GetDiscountsData(List<string> ids)
		{
			Ids = ids;
		}
	}
}
