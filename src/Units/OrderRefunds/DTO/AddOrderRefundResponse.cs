/*
 * Response body carrying one long value from the JSON key "time".
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.OrderRefunds.DTO
{
    public class AddOrderRefundResponse
    {
        [JsonProperty(PropertyName = "time")]
        public long Time;
    }
}
