/*
 * Request body holding one order refund id, serialized under the JSON key "id".
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.OrderRefunds.DTO
{
    public class GetOrderRefundData
    {
        [JsonProperty(PropertyName = "id")]
        public string Id;

        public GetOrderRefundData(string id)
        {
            Id = id;
        }
    }
}
