/*
 * Extension methods that copy Duty models into DutyEntity rows field by field before duties are
 * written to the local store.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Duties.Entities;
using welbeTra.Core.Units.Duties.Models;

namespace welbeTra.Core.Units.Duties.Mappers
{
    public static class DutyMapper
    {
        public static DutyEntity ToEntity(this Duty duty)
        {
            if (duty == null)
                return null;

            return new DutyEntity
            {
                Id = duty.Id,
                UserId = duty.UserId,
                DepartmentId = duty.DepartmentId,
                DateEnd = duty.DateEnd,
                DateStart = duty.DateStart
            };
        }

        public static List<DutyEntity> ToEntities(this IEnumerable<Duty> duties)
        {
            var entities = new List<DutyEntity>();
            // Null or empty input yields an empty list rather than null, so the caller always gets
            // a list it can iterate.
            if (duties == null || !duties.Any())
                return entities;

            // Null elements map to null and are filtered out here.
            entities.AddRange(duties.Select(x => x.ToEntity()).Where(x => x != null));

            return entities;
        }
    }
}
