/*
 * SQLite row shape for a payment, holding the same eleven fields as the Payment model. The table
 * name Payments and the LastUpdated column are also named in raw SQL in the sync service, so
 * renaming either breaks the timestamp query.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;
using welbeTra.Core.Units.Payments.Models;
namespace welbeTra.Core.Units.Payments.Entities
{
    [Table("Payments")]
    public class PaymentEntity : Entity
    {
        [Key]
        public string Id { get; set; }
        public long CreationDate { get; set; }
        public DebitCreditEnum DebitCredit { get; set; }
        public PaymentType Type { get; set; }
        public string ArticleId { get; set; }
        public double Amount { get; set; }
        public string DepartmentId { get; set; }
        public string UserId { get; set; }
        public string Comment { get; set; }
        public string CashboxId { get; set; }
        public long LastUpdated { get; set; }
    }
}
