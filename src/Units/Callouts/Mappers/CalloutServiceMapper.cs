/*
 * Builds CalloutServices link rows, each given a new random GUID as its Id, so mapping the same
 * pair twice yields two distinct rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Callouts.Entities;

namespace welbeTra.Core.Units.Callouts.Mappers
{
    public static class CalloutServiceMapper
    {
        public static CalloutServiceEntity ToEntity(this string serviceId, string calloutId)
        {
            // Both ids must be non-empty, or null is returned.
            if (string.IsNullOrEmpty(calloutId) || string.IsNullOrEmpty(serviceId))
                return null;

            return new CalloutServiceEntity
            {
                Id = Guid.NewGuid().ToString(),
                ServiceId = serviceId,
                CalloutId = calloutId
            };
        }

        public static List<CalloutServiceEntity> ToEntities(this IEnumerable<string> serviceIds, string calloutId)
        {
            var entities = new List<CalloutServiceEntity>();

            if (serviceIds == null || !serviceIds.Any())
                return entities;

            // Duplicates are kept here, and an empty id yields a null element in the list rather
            // than being filtered out.
            entities.AddRange(serviceIds.Select(x => CalloutServiceMapper.ToEntity(x, calloutId)));

            return entities;
        }
    }
}
