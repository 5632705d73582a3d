/*
 * Flat read model of an address joined to its patient id: AddressEntity's fields plus PatientId.
 */
namespace welbeTra.Core.Units.Addresses.DbViews
{
    public class AddressView
    {
        public string Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Description { get; set; }
        public string BuildingName { get; set; }
        public string BuildingNumber { get; set; }
        public string Comment { get; set; }
        public string PatientId { get; set; }
    }
}
