/*
 * Query row for one clinic with display names and ids for region and city; ClinicPOCO copies and
 * compares some of its fields.
 */
namespace welbeTra.Core.Units.Clinics.DbView
{
    public class ClinicView
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Region { get; set; }

        public string City { get; set; }

        public string Phone { get; set; }

        public string CityId { get; set; }

        public string RegionId { get; set; }

        public bool IsActive { get; set; }
    }
}
