/*
 * Table row for DepartmentServiceInfo, the per-department price, working days and discount setting
 * of a service. It is keyed by the server-given Id and carries an Updated stamp.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Services.Entities
{
    [Table("DepartmentServiceInfo")]
    public class DepartmentServiceInfoEntity : Entity
    {
        [Key]
        public string Id { get; set; }

        public string ServiceId { get; set; }

        public string DepartmentId { get; set; }

        public double Price { get; set; }

        public int WorkingDays { get; set; }

        public long Updated { get; set; }

        /// <summary>
        /// Nullable, unlike ServiceEntity.IsDiscountAllowed, so a row can hold no value here; the
        /// mapper copies it unchanged.
        /// </summary>
        public bool? IsDiscountAllowedForDepartment { get; set; }
    }
}
