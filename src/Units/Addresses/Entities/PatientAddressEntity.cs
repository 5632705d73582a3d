/*
 * Row in PatientAddresses that links one patient id to one address id, with its own string key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace welbeTra.Core.Units.Addresses.Entities
{
    [Table("PatientAddresses")]
    public class PatientAddressEntity
    {
        [Key]
        public string Id { get; set; }
        public string PatientId { get; set; }
        public string AddressId { get; set; }
    }
}
