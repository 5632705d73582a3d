/*
 * Row in the ServiceZones table, keyed by UserId, with a zone centre as Lat and Lon, an integer
 * distance and a description.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Users.Entities
{
    [Table("ServiceZones")]
    public class ServiceZoneEntity : Entity
    {
        [Key]
        public string UserId { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public int Distance { get; set; }       
        public string Description { get; set; }
    }
}
