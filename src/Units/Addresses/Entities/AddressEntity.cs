/*
 * Row in the Addresses table, keyed by a string Id and holding coordinates and descriptive text.
 * Patients link to it through PatientAddresses rows, not through a column here.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Addresses.Entities
{
    [Table("Addresses")]
    public class AddressEntity : Entity
    {
        [Key]
        public string Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Description { get; set; }
        public string BuildingName { get; set; }
        public string BuildingNumber { get; set; }
        public string Comment { get; set; }

    }
}
