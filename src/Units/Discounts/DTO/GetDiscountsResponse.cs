/*
 * Reply holding a list of discounts under the JSON key discounts, used by both fetch calls.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Discounts.Models;
using Newtonsoft.Json;


namespace welbeTra.Core.Units.Discounts.DTO
{
    public class GetDiscountsResponse
	{
		[JsonProperty(PropertyName = "discounts")]
		public IEnumerable<Discount> Discounts;
	}
}
