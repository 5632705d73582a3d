/*
 * SQLite row for the OrderRefunds table, keyed by Id, holding OrderRefund's scalar fields without
 * the OrderRefundServices list. The largest Updated value in this table is where the sync service
 * starts.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.OrderRefunds.Entities
{
    [Table("OrderRefunds")]
    public class OrderRefundEntity : Entity
    {
        [Key]
        public string Id { get; set; }

        public string OrderId { get; set; }

        public long CreationDate { get; set; }

        public string CreatorId { get; set; }

        public double Amount { get; set; }

        public string PaymentId { get; set; }

        public string Comment { get; set; }

        public long Updated { get; set; }
    }
}
