/*
 * Row in the UserAddresses table. Its key is its own Id, unlike ServiceZoneEntity, and UserId is a
 * plain column that links it to a user.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Users.Entities
{
    [Table("UserAddresses")]
    public class UserAddressEntity : Entity
    {
        [Key]
        public string Id { get; set; }
        public string UserId { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string Description { get; set; }
    }
}
