/*
 * Table row for a service, with its code, name, remark, flags, category, external id, default
 * price, active state, Plu and last-updated stamp.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Services.Entities
{
    [Table("Services")]
    public class ServiceEntity : Entity
    {
        [Key]
        public string Id { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string Remark { get; set; }

        public bool Questions { get; set; }

        public bool IsDiscountAllowed { get; set; }

        public string CategoryId { get; set; }

        public string ExtId { get; set; }

        /// <summary>
        /// Default price only; the per-department price is stored in DepartmentServiceInfoEntity.
        /// </summary>
        public double DefaultPrice { get; set; }

        public bool IsActive { get; set; }

        public long LastUpdated { get; set; }

        public int Plu { get; set; }
    }
}
