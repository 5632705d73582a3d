/*
 * Wraps the "cashboxes" JSON array, deserialized into a public field of Cashbox items.
 */
namespace welbeTra.Core.Units.Financial.DTO
{
    using System.Collections.Generic;
    using Models;
    using Newtonsoft.Json;

    public class GetCashboxesResponse
    {
        [JsonProperty(PropertyName = "cashboxes")]
        public List<Cashbox> Cashboxes;
    }
}
