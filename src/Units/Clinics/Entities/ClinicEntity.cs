/*
 * Maps a clinic to the "Clinics" table: each property is a column, keyed by the string Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Clinics.Entities
{
    [Table("Clinics")]
    public class ClinicEntity : Entity
    {
        [Key]
        public string Id { get; set; }

        public string Name { get; set; }

        public string CityId { get; set; }

        /// <summary>
        /// Gets the "updated" value copied from Clinic; ClinicsSyncService uses the column's
        /// maximum, or 0 when the table is empty, as its sync starting point.
        /// </summary>
        public long LastUpdated { get; set; }

        public string Address { get; set; }

        public string Phone { get; set; }

        public bool IsActive { get; set; }

        public string Comment { get; set; }
    }
}
