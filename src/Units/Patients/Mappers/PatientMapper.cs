/*
 * Converts Patient models into PatientEntity rows, one at a time or as a sequence. The list form
 * sends each item through the single-item form and drops null results, so a null patient in the
 * input simply disappears. Relationships and Addresses on the model are not copied to the entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Models;

namespace welbeTra.Core.Units.Patients.Mappers
{
    public static class PatientMapper
    {
        public static PatientEntity ToEntity(this Patient patient)
        {
            if (patient == null)
                return null;

            // Birthday keeps a value whose Kind is Unspecified and converts Utc or Local values to
            // local time; a Utc midnight value on a device at UTC+2 becomes 02:00 local.
            return new PatientEntity
            {
                Id = patient.Id,
                Name = patient.Name,
                LastName = patient.LastName,
                PaternalName = patient.PaternalName,
                Phone = patient.Phone,
                Email = patient.Email,
                Gender = patient.Gender,
                Birthday = patient.Birthday?.Kind == DateTimeKind.Unspecified ? patient.Birthday : patient.Birthday?.ToLocalTime(),
                Comment = patient.Comment,
                LastUpdated = patient.LastUpdated
            };
        }
        
        public static List<PatientEntity> ToEntities(this IEnumerable<Patient> patients)
        {
            var patientEntities = new List<PatientEntity>();

            // Null or empty input gives a new empty list, never null.
            if (patients == null || !patients.Any())
                return patientEntities;
            
            patientEntities.AddRange(patients.Select(x => x.ToEntity()).Where(x => x != null));
            
            return patientEntities;
        }
    }
}
