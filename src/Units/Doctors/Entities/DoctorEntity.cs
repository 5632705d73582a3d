/*
 * Row in the Doctors table, filled from Doctor by DoctorMapper.ToEntity. Clinic links are kept in
 * DoctorClinicEntity rows instead. DoctorsSyncService reads MAX(LastUpdated) from this table to
 * decide where the next sync starts.
 */
using welbeTra.Core.Common.Database.Models;
using welbeTra.Core.Common.Enums;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace welbeTra.Core.Units.Doctors.Entities
{
	[Table("Doctors")]
	public class DoctorEntity : Entity
    {
        [Key]
        public string Id { get; set; }

        public string Name { get; set; }

        public string LastName { get; set; }

        public string PaternalName { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public Gender Gender { get; set; }

        /// <summary>
        /// DoctorMapper stores this either unchanged, when its kind is Unspecified, or converted to
        /// local time.
        /// </summary>
        public DateTime? Birthday { get; set; }

        public string Comment { get; set; }

        public string CityId { get; set; }

        public bool IsActive { get; set; }

		public long LastUpdated { get; set; }
    }
}
