/*
 * Flat read row for a doctor that carries region and city names next to their ids. DoctorPOCO
 * copies all of it except CityId and RegionId.
 */
namespace welbeTra.Core.Units.Doctors.DbViews
{
	public class DoctorView
    {
		public string Id { get; set; }

		public string Name { get; set; }

		public string LastName { get; set; }

        public string PaternalName { get; set; }

		public string Region { get; set; }

		public string City { get; set; }

		public string Phone { get; set; }

		public string CityId { get; set; }

		public string RegionId { get; set; }

		public bool IsActive { get; set; }
    }
}
