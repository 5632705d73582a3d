/*
 * Request and response bodies for the payment calls, whose JSON key names are set by attributes
 * and so can differ from the C# field names.
 */
using System.Collections.Generic;

using welbeTra.Core.Units.Payments.Models;

using Newtonsoft.Json;

namespace welbeTra.Core.Units.Payments.DTO.Payment
{
    public class GetPaymentsData
    {
        [JsonProperty(PropertyName = "ids")]
        public IEnumerable<string> Ids;

        public GetPaymentsData(IEnumerable<string> ids)
        {
            Ids = ids;
        }
    }

    public class AddPaymentResponse
    {
        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated;
    }

    public class GetPaymentsResponse
    {
        [JsonProperty(PropertyName = "payments")]
        public List<Models.Payment> Payments;
    }

    public class GetPaymentResponse
    {
        [JsonProperty(PropertyName = "payment")]
        public Models.Payment Payments;
    }

    public class GetUpdatedPaymentsData
    {
        [JsonProperty(PropertyName = "last_updated_after")]
        public long Timestamp;
        [JsonProperty(PropertyName = "count")]
        public int PageSize = Settings.AppSettings.DefaultPageSize;

        public GetUpdatedPaymentsData(long timestamp)
        {
            Timestamp = timestamp;
        }
    }
}
