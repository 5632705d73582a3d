/*
 * Turns service-zone models into storage entities stamped with a user id. The list method sends
 * each item through the single-item method and drops the nulls it gets back.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Users.Mappers
{
	public static class ServiceZoneMapper
	{
		public static ServiceZoneEntity ToEntity(this ServiceZone serviceZone, string userId)
		{
			if (serviceZone == null || userId == null) return null;
			return new ServiceZoneEntity()
			{
				UserId = userId,
				Distance = serviceZone.Distance,
				Lat = serviceZone.Lat,
				Lon = serviceZone.Lon,
				Description = serviceZone.Description
			};
		}

		public static List<ServiceZoneEntity> ToEntities(this IEnumerable<ServiceZone> serviceZones, string userId)
		{
			var zones = new List<ServiceZoneEntity>();
			// A null or empty input gives a new empty list, not null. Null elements are allowed:
			// ToEntity is a static extension call, so it returns null for them and the Where
			// filters them out.
			if (serviceZones == null || !serviceZones.Any()) return zones;
			zones.AddRange(
				 serviceZones.Select(x => x.ToEntity(userId))
				  .Where(x => x != null)
			 );

			return zones;
		}
	}
}
