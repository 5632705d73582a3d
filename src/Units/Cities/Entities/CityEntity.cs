/*
 * Local database row for a city, mapped to the "Cities" table with Id as its key. It holds
 * coordinates, names in three languages, a zoom level and a region id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Cities.Entities
{
    [Table("Cities")]
    public class CityEntity : Entity
    {
        [Key]
        public string Id { get; set; }
        /// <summary>
        /// These hold the model's Latitude and Longitude; CityMapper copies them across.
        /// </summary>
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string NameEn { get; set; }
        public string NameRu { get; set; }
        public string NameUa { get; set; }
        public int Zoom { get; set; }
        public string RegionId { get; set; }
        /// <summary>
        /// Copied from the City model's LastUpdated.
        /// </summary>
        public long LastUpdated { get; set; }
        public bool IsActive { get; set; }
    }
}
