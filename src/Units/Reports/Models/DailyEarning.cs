/*
 * One department's earnings row as read from the daily earnings response. It holds order and
 * refund counts and amounts, a total payment amount, and payment amounts split into card, cash and
 * bank.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Reports.Models
{
    public class DailyEarning
    {
        [JsonProperty(PropertyName = "department_id")]
        public string DepartmentId;

        [JsonProperty(PropertyName = "department_name")]
        public string DepartmentName;

        [JsonProperty(PropertyName = "order_count")]
        public int OrderCount;

        [JsonProperty(PropertyName = "order_amount")]
        public double OrderAmount;

        [JsonProperty(PropertyName = "refund_count")]
        public int RefundCount;

        [JsonProperty(PropertyName = "refund_amount")]
        public double RefundAmount;

        /// <summary>
        /// Received as its own field; nothing in this class computes it from the card, cash and
        /// bank amounts.
        /// </summary>
        [JsonProperty(PropertyName = "total_payment_amount")]
        public double TotalPaymentAmount;

        [JsonProperty(PropertyName = "card_payment_amount")]
        public double CardPaymentAmount;

        [JsonProperty(PropertyName = "cash_payment_amount")]
        public double CashPaymentAmount;

        [JsonProperty(PropertyName = "bank_payment_amount")]
        public double BankPaymentAmount;
    }
}
