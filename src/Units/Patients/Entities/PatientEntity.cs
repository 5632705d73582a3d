/*
 * A row of the Patients table, keyed by a string Id. It holds the name parts, phone, email,
 * gender, an optional birthday, a comment and a LastUpdated number.
 */
using welbeTra.Core.Common.Database.Models;
using welbeTra.Core.Common.Enums;

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace welbeTra.Core.Units.Patients.Entities
{
    /// <summary>
    /// PatientsCollection wraps each instance in a PatientPOCO and compares it with the listed
    /// items to decide whether to insert it or update an existing one.
    /// </summary>
    [Table("Patients")]
    public class PatientEntity : Entity
    {
        #region Properties

        [Key]
        public string Id { get; set; }

        public string Name { get; set; }

        public string LastName { get; set; }

        public string PaternalName { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public Gender Gender { get; set; }

        /// <summary>
        /// Nullable, so a patient may have no birthday stored.
        /// </summary>
        public DateTime? Birthday { get; set; }

        public string Comment { get; set; }

        public long LastUpdated { get; set; }

        #endregion
    }
}
