/*
 * Row in the UserProfiles table, keyed by UserId, with name parts, phone, email, gender, an
 * optional birthday and a comment; unlike the other entities here, it does not derive from Entity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Enums;

namespace welbeTra.Core.Units.Users.Entities
{
    [Table("UserProfiles")]
    public class UserProfileEntity
    {
        [Key]
        public string UserId { get; set; }

        public string Name { get; set; }

        public string LastName { get; set; }

        public string PaternalName { get; set; }

        public string Phone { get; set; }

        public string Email { get; set; }

        public Gender Gender { get; set; }

        public DateTime? Birthday { get; set; }

        public string Comment { get; set; }
    }
}
