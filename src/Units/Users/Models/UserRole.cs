/*
 * Pairs a role enum value with a name string and has no logic of its own.
 */
using welbeTra.Core.Units.Users.Enums;

namespace welbeTra.Core.Units.Users.Models
{
	public class UserRole
	{
		public string Name { get; set; }
        public RoleEnum Role { get; set; }
    }
}
