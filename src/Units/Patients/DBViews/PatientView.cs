/*
 * Plain property holder that combines a patient's id, name parts and gender with a relationship
 * type and the ids of the related and main patients. It has no behavior of its own.
 */
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Units.Patients.Enums;

namespace welbeTra.Core.Units.Patients.DBViews
{
    public class PatientView
    {
        #region Properties

        public string Id { get; set; }

        public string Name { get; set; }

        public string LastName { get; set; }

        public string PaternalName { get; set; }

        public Gender Gender { get; set; }

        public PatientRelationshipsEnum Type { get; set; }

        public string RelatedPatientId { get; set; }

        public string MainPatientId { get; set; }

        #endregion
    }
}
