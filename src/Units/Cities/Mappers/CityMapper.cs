/*
 * Converts City models into CityEntity rows field by field, one at a time or as a sequence.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Models;

namespace welbeTra.Core.Units.Cities.Mappers
{
    public static class CityMapper
    {
        /// <summary>
        /// A null city maps to null instead of throwing.
        /// </summary>
        public static CityEntity ToEntity(this City city)
        {
            if (city == null)
                return null;

            return new CityEntity
            {
                Id = city.Id,
                Lat = city.Latitude,
                Lon = city.Longitude,
                NameEn = city.NameEn,
                NameRu = city.NameRu,
                NameUa = city.NameUa,
                Zoom = city.Zoom,
                RegionId = city.RegionId,
                LastUpdated = city.LastUpdated,
                IsActive = city.IsActive
            };
        }

        /// <summary>
        /// Never returns null: a null or empty input gives an empty list.
        /// </summary>
        public static List<CityEntity> ToEntities(this IEnumerable<City> cities)
        {
            var entities = new List<CityEntity>();

            if (cities == null || !cities.Any())
                return entities;

            // Null items map to null through ToEntity and are filtered out, and the order is kept.
            // For example, three items with one null give two entities.
            entities.AddRange(cities.Select(x => x.ToEntity()).Where(x => x != null));

            return entities;
        }
    }
}
