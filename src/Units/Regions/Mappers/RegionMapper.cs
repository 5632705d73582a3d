using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Regions.Models;

namespace welbeTra.Core.Units.Regions.Mappers
{
    public static class RegionMapper
    {
        /// <summary>
        /// Null in gives null out. CityIds is not mapped: the cities carry the link.
        /// </summary>
        public static RegionEntity ToEntity(this Region region)
        {
            if (region == null)
                return null;

            return new RegionEntity
            {
                Id = region.Id,
                Lat = region.Lat,
                Lon = region.Lon,
                NameEn = region.NameEn,
                NameRu = region.NameRu,
                NameUa = region.NameUa,
                Zoom = region.Zoom,
                LastUpdated = region.LastUpdated,
                IsActive = region.IsActive
            };
        }

        /// <summary>
        /// Always returns a list, empty for null or empty input; regions that map to null are
        /// dropped.
        /// </summary>
        public static List<RegionEntity> ToEntities(this IEnumerable<Region> regions)
        {
            var entities = new List<RegionEntity>();

            if (regions == null || !regions.Any())
                return entities;

            entities.AddRange(regions.Select(x => x.ToEntity()).Where(x => x != null));

            return entities;
        }
    }
}
