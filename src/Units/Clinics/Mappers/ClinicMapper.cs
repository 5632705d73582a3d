/*
 * Extension methods turning API Clinic models into ClinicEntity rows by copying each field one to
 * one; ToEntities builds a list on top of ToEntity.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Clinics.Entities;
using welbeTra.Core.Units.Clinics.Models;

namespace welbeTra.Core.Units.Clinics.Mappers
{
    public static class ClinicMapper
    {
        public static ClinicEntity ToEntity(this Clinic clinic)
        {
            // A null clinic yields null, which ToEntities then filters out.
            if (clinic == null)
                return null;

            return new ClinicEntity()
            {
                Id = clinic.Id,
                Name = clinic.Name,
                CityId = clinic.CityId,
                LastUpdated = clinic.LastUpdated,
                Phone = clinic.Phone,
                Comment = clinic.Comment,
                Address =  clinic.Address,
                IsActive = clinic.IsActive
            };
        }

        public static List<ClinicEntity> ToEntities(this IEnumerable<Clinic> clinics)
        {
            List<ClinicEntity> result = new List<ClinicEntity>();

            // Null or empty input returns an empty list rather than null, so the result can be
            // passed straight to storage.
            if (clinics == null || !clinics.Any())
                return result;

            // Null items map to null and are dropped, so [a, null, b] gives two entities.
            result.AddRange(clinics.Select(x => x.ToEntity()).Where(x => x != null));

            return result;
        }
    }
}
