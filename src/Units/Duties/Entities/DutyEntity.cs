/*
 * Local database row in the Duties table, keyed by Id, with the same fields as Duty.
 * DutyCacheService treats a DateEnd of 0 as an open duty.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Duties.Entities
{
    [Table("Duties")]
    public class DutyEntity : Entity
    {
        [Key]
        public string Id { get; set; }
        public string UserId { get; set; }
        public string DepartmentId { get; set; }
        public long DateStart { get; set; }
        public long DateEnd { get; set; }
    }
}
