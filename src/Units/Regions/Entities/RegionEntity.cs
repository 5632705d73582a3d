using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Regions.Entities
{
    /// <summary>
    /// Local row for a Region. Lat and Lon hold the model's Lat and Lon, and Id is the key; the
    /// region's cities point back to it through CityEntity.RegionId.
    /// </summary>
    [Table("Regions")]
    public class RegionEntity : Entity
    {
        [Key]
        public string Id { get; set; }
        public double Lat { get; set; }
        public double Lon { get; set; }
        public string NameEn { get; set; }
        public string NameRu { get; set; }
        public string NameUa { get; set; }
        public int Zoom { get; set; }
        public long LastUpdated { get; set; }
        public bool IsActive { get; set; }
    }
}
