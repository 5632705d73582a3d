/*
 * Query row for a clinic that carries region and city names alongside its id and name.
 */
namespace welbeTra.Core.Units.Clinics.DbView
{
    public class ClinicNameView
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string CityName { get; set; }

        public string RegionName { get; set; }

        /// <summary>
        /// Joins name, region and city with spaces; a null part leaves an empty slot, e.g. "Clinic
        /// Town".
        /// </summary>
        public override string ToString()
        {
            return $"{Name} {RegionName} {CityName}";
        }
    }
}
