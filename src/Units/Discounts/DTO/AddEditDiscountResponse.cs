/*
 * Reply to add and edit calls, carrying the saved discount's id and its last_updated value.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Discounts.DTO
{
	public class AddEditDiscountResponse
	{
		[JsonProperty(PropertyName = "id")]
        public string Id;

		[JsonProperty(PropertyName = "last_updated")]
		public long LastUpdated;
	}
}
