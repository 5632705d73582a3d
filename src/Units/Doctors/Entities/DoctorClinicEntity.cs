/*
 * Row in the DoctorClinics table linking one doctor id to one clinic id. DoctorClinicMapper sets
 * its own Id to a fresh GUID string.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace welbeTra.Core.Units.Doctors.Entities
{
	[Table("DoctorClinics")]
	public class DoctorClinicEntity
    {
		[Key]
        public string Id { get; set; }

        public string DoctorId { get; set; }

		public string ClinicId { get; set; }
    }
}
