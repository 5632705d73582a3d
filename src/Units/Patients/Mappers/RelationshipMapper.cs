/*
 * Turns Relationship models into RelationshipEntity rows owned by the patientId passed in, which
 * becomes PatientId, while the model's own PatientId becomes PatientRelatedId. Each row gets a
 * fresh GUID string as its Id, so mapping the same relationship twice gives two distinct rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Models;

namespace welbeTra.Core.Units.Patients.Mappers
{
    public static class RelationshipMapper
    {
        public static RelationshipEntity ToEntity(this Relationship relationship, string patientId)
        {
            if (relationship == null)
                return null;

            return new RelationshipEntity
            {
                Id = Guid.NewGuid().ToString(),
                Type = relationship.Type,
                PatientId = patientId,
                PatientRelatedId = relationship.PatientId
            };
        }
        
        public static List<RelationshipEntity> ToEntities(this IEnumerable<Relationship> relationships, string patientId)
        {
            var relationshipEntities = new List<RelationshipEntity>();

            if (relationships == null || !relationships.Any())
                return relationshipEntities;

            // Null items are skipped; patientId is stored on every row exactly as given.
            relationshipEntities.AddRange(relationships.Select(x => x.ToEntity(patientId)).Where(x => x != null));
            
            return relationshipEntities;
        }
    }
}
