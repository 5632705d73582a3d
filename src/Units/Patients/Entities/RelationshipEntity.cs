/*
 * A row of the Relationships table, keyed by its own string Id. It links PatientId to
 * PatientRelatedId with a relationship type.
 */
using welbeTra.Core.Common.Database.Models;
using welbeTra.Core.Units.Patients.Enums;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace welbeTra.Core.Units.Patients.Entities
{
    [Table("Relationships")]
    public class RelationshipEntity : Entity
    {
        #region Properties

        [Key]
        public string Id { get; set; }

        /// <summary>
        /// ReverseType gives the type as seen from PatientRelatedId's side.
        /// </summary>
        public PatientRelationshipsEnum Type { get; set; }

        public string PatientId { get; set; }

        public string PatientRelatedId { get; set; }

        #endregion
    }
}
