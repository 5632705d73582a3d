/*
 * Builds CalloutOrders link rows from order ids. Each row Id is the callout id and order id
 * joined, so callout "c1" with order "o7" gives "c1o7".
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Callouts.Entities;

namespace welbeTra.Core.Units.Callouts.Mappers
{
    public static class CalloutOrderMapper
    {
        public static CalloutOrderEntity ToEntity(this string id, string calloutId)
        {
            // An empty or null order id yields no row.
            if (string.IsNullOrEmpty(id))
                return null;

            return new CalloutOrderEntity
            {
                Id = calloutId + id,
                CalloutId = calloutId,
                OrderId = id
            };
        }

        public static List<CalloutOrderEntity> ToEntities(IEnumerable<string> ids, string calloutId)
        {
            var entities = new List<CalloutOrderEntity>();
            if (ids == null || !ids.Any()) return entities;
            // Duplicates are removed first, so a repeated order id cannot produce two rows with
            // the same composite Id. Null or empty ids are then filtered out.
            ids = ids.Distinct();

            entities.AddRange(ids.Where(x => !string.IsNullOrEmpty(x)).Select(x => CalloutOrderMapper.ToEntity(x, calloutId)));

            return entities;
        }
    }
}
