/*
 * Request body for an order report. It filters by departments, a date range given as long values,
 * excluded service codes and discount ids, and an optional payment type, and it sets the output
 * file format.
 */
using welbeTra.Core.Units.Payments.Models;
using welbeTra.Core.Units.Reports.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Reports.DTO
{
    public class GetOrderReportData
    {
        [JsonProperty(PropertyName = "department_ids")]
        public List<string> DepartmentIds;

        [JsonProperty(PropertyName = "date_start")]
        public long DateStart;

        [JsonProperty(PropertyName = "date_end")]
        public long DateEnd;

        [JsonProperty(PropertyName = "exclude_service_codes")]
        public List<string> ExcludeServiceCodes;

        [JsonProperty(PropertyName = "exclude_discount_ids")]
        public List<string> ExcludeDiscountIds;

        [JsonProperty(PropertyName = "file_type")]
        public FileTypeEnum FileType;

        /// <summary>
        /// Resolves to Payments.Models.PaymentType through the using directive; being nullable, it
        /// can be sent as null when no payment type is chosen.
        /// </summary>
        [JsonProperty(PropertyName = "payment_type")]
        public PaymentType? PaymentType;
    }
}
