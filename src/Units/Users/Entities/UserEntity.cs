/*
 * Row in the Users table holding account data: login, role, optional category, active flag,
 * LastUpdated and LastLogin as longs, and company and city ids. Name and contact details are kept
 * in UserProfileEntity, whose key is UserId.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using welbeTra.Core.Common.Database.Models;
using welbeTra.Core.Units.Users.Enums;

namespace welbeTra.Core.Units.Users.Entities
{
    [Table("Users")]
    public class UserEntity : Entity
    {
        [Key]
        public string Id { get; set; }

        public string Login { get; set; }
        public RoleEnum Role { get; set; }
        public NurceCategory? NurceCategory { get; set; }
        public bool IsActive { get; set; }
        public long LastUpdated { get; set; }
        public long LastLogin { get; set; }
        public string CompanyId { get; set; }
        public string ResponsibleCityId { get; set; }
    }
}
