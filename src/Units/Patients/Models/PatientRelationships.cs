/*
 * Pairs a display name with a relationship type value.
 */
using welbeTra.Core.Units.Patients.Enums;

namespace welbeTra.Core.Units.Patients.Models
{
    public class PatientRelationships
    {
        public string Name { get; set; }
        public PatientRelationshipsEnum Type { get; set; }
    }
}
