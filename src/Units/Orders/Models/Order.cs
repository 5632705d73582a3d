/*
 * Holds one order as it is exchanged in JSON, with Newtonsoft.Json binding each property to its
 * snake_case key through JsonProperty. The class also implements IOfflineObject, so the same shape
 * can serve as an offline-data object. Money values are doubles, the timestamps and the barcode
 * are long integers, and the related services, preanalytic questions and tubes travel as nested
 * collections.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using welbeTra.Core.Units.OfflineData.Models;


namespace welbeTra.Core.Units.Orders.Models
{
    public class Order : IOfflineObject
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// OrdersServices is only an IEnumerable, while Questions and Tubes are Lists that callers
        /// can add to in place.
        /// </summary>
        [JsonProperty(PropertyName = "orders_services")]
        public IEnumerable<OrderService> OrdersServices { get; set; }

        [JsonProperty(PropertyName = "department_id")]
        public string DepartmentId { get; set; }

        [JsonProperty(PropertyName = "creator_id")]
        public string CreatorId { get; set; }

        [JsonProperty(PropertyName = "responsible_user_id")]
        public string ResponsibleUserId { get; set; }

        [JsonProperty(PropertyName = "status")]
        public OrderStatuses Status { get; set; }

        /// <summary>
        /// Both date-times are bare long values whose unit and epoch are not set here, so any
        /// conversion must match whatever writes them.
        /// </summary>
        [JsonProperty(PropertyName = "creation_date_time")]
        public long CreationDateTime { get; set; }

        [JsonProperty(PropertyName = "execution_date_time")]
        public long ExecutionDateTime { get; set; }

        [JsonProperty(PropertyName = "web_code")]
        public string WebCode { get; set; }

        [JsonProperty(PropertyName = "order_type")]
        public OrderTypes OrderType { get; set; }

        /// <summary>
        /// The barcode is a number rather than a string, so any leading zeros are not kept.
        /// </summary>
        [JsonProperty(PropertyName = "barcode")]
        public long Barcode { get; set; }

        [JsonProperty(PropertyName = "discount_id")]
        public string DiscountId { get; set; }

        [JsonProperty(PropertyName = "discount_number")]
        public string DiscountNumber { get; set; }

        [JsonProperty(PropertyName = "patient_id")]
        public string PatientId { get; set; }

        [JsonProperty(PropertyName = "doctor_id")]
        public string DoctorId { get; set; }

        [JsonProperty(PropertyName = "comment")]
        public string Comment { get; set; }

        [JsonProperty(PropertyName = "amount")]
        public double Amount { get; set; }

        [JsonProperty(PropertyName = "price")]
        public double Price { get; set; }

        [JsonProperty(PropertyName = "discount_amount")]
        public double DiscountAmount { get; set; }

        [JsonProperty(PropertyName = "working_days")]
        public int WorkingDays { get; set; }

        [JsonProperty(PropertyName = "payment_id")]
        public string PaymentId { get; set; }

        [JsonProperty(PropertyName = "refund_type")]
        public OrderRefundType RefundType { get; set; }

        /// <summary>
        /// The C# name LastUpdated differs from its JSON key "updated", so lookups by key must use
        /// the attribute value.
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public long LastUpdated { get; set; }

        [JsonProperty(PropertyName = "deleted")]
        public bool Deleted { get; set; }

        /// <summary>
        /// Nullable, so a missing or null order_substance_type stays null instead of becoming the
        /// enum's default member.
        /// </summary>
        [JsonProperty(PropertyName = "order_substance_type")]
        public SubstanceType? SubstanceType { get; set; }

        [JsonProperty(PropertyName = "creator_fullname")]
        public string CreatorFullName { get; set; }

        [JsonProperty(PropertyName = "questions")]
        public List<PreanalyticQuestion> Questions { get; set; }

        [JsonProperty(PropertyName = "tubes")]
        public List<PreanalyticTube> Tubes { get; set; }
    }
}
