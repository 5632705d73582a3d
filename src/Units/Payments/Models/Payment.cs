/*
 * Payment as exchanged with the server in JSON and sent as the body when adding a payment; it
 * implements IOfflineObject and is the type passed to the post call that returns an offline
 * result.
 */
using System;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Payments.Models
{
    public class Payment : Units.OfflineData.Models.IOfflineObject
    {
        #region Public
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "creation_date")]
        public long CreationDate { get; set; }
        [JsonProperty(PropertyName = "debit_credit")]
        public DebitCreditEnum DebitCredit { get; set; }
        [JsonProperty(PropertyName = "type")]
        public PaymentType Type { get; set; }
        [JsonProperty(PropertyName = "article_id")]
        public string ArticleId { get; set; }
        [JsonProperty(PropertyName = "amount")]
        public double Amount { get; set; }
        [JsonProperty(PropertyName = "department_id")]
        public string DepartmentId { get; set; }
        [JsonProperty(PropertyName = "user_id")]
        public string UserId { get; set; }
        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }
        [JsonProperty(PropertyName = "cashbox_id")]
        public string CashboxId { get; set; }
        /// <summary>
        /// Uses the key updated, the same key AddPaymentResponse reads; the largest stored value
        /// becomes the starting point of the next sync.
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated { get; set; }
        #endregion
    }
}
