/*
 * One relationship as sent in JSON, holding the type and the patient id that RelationshipMapper
 * stores as PatientRelatedId.
 */
using Newtonsoft.Json;
using welbeTra.Core.Units.Patients.Enums;
namespace welbeTra.Core.Units.Patients.Models
{
    public class Relationship
    {
        [JsonProperty(PropertyName = "relationship_type")]
        public PatientRelationshipsEnum Type;

        [JsonProperty(PropertyName = "patient_id")]
        public string PatientId;
    }
}
