/*
 * Extension methods that turn component ids into rows linking each component to one service. Each
 * row gets a new GUID key.
 */
using System.Collections.Generic;
using System;
using welbeTra.Core.Units.Services.Entities;
using System.Linq;

namespace welbeTra.Core.Units.Services.Mappers
{
    public static class ServiceComponentMapper
    {
        /// <summary>
        /// Returns null for a null or empty componentId, and otherwise a row with a new GUID key.
        /// </summary>
        public static ServiceComponentEntity ToServiceComponentEntity(this string componentId, string serviceId)
        {
            if(string.IsNullOrEmpty(componentId))
            {
                return null;
            }

            return new ServiceComponentEntity()
            {
                Id = Guid.NewGuid().ToString(),
                ComponentId = componentId,
                ServiceId = serviceId
            };
        }

        /// <summary>
        /// Returns an empty list, not null, for null or empty input. Every id in it is mapped with
        /// the same serviceId.
        /// </summary>
        public static List<ServiceComponentEntity> ToServiceComponentEntities(this IEnumerable<string> componentIds, string serviceId)
        {
            var list = new List<ServiceComponentEntity>();

            if(componentIds == null || !componentIds.Any())
            {
                return list;
            }

            list.AddRange(componentIds.Select(x => x.ToServiceComponentEntity(serviceId)));
            return list;
        }
    }
}
