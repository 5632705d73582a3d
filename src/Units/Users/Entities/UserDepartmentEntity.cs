/*
 * Row in the UserDepartments table linking a user id to a department id; the key is a separate Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;

namespace welbeTra.Core.Units.Users.Entities
{
    [Table("UserDepartments")]
    public class UserDepartmentEntity : Entity
    {
        [Key]
        public string Id { get; set; }
        public string UserId { get; set; }
        public string DepartmentId { get; set; }
    }
}
