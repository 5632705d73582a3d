/*
 * Table row that links a material to a service within a department and to the department service
 * info record.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Services.Entities
{
    [Table("MaterialDepartmentService")]
    public class MaterialDepartmentServiceEntity : Entity
    {
        /// <summary>
        /// The mapper fills this with a new GUID string, not a server id.
        /// </summary>
        [Key]
        public string Id { get; set; }

        public string DepartmentServiceInfoId { get; set; }

        public string DepartmentId { get; set; }

        public string ServiceId { get; set; }

        public string MaterialId { get; set; }
    }
}
