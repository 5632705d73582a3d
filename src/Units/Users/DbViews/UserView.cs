/*
 * Query row with a user's login, role, active flag and name parts; ToString builds a display name
 * from them.
 */
using welbeTra.Core.Units.Users.Enums;

namespace welbeTra.Core.Units.Users.DbViews
{
    public class UserView
    {
        public string Id { get; set; }

        public string Login { get; set; }

        public RoleEnum Role { get; set; }

        public bool IsActive { get; set; }

        public string Name { get; set; }

        public string PaternalName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Empty parts are dropped and each later part gets a leading space. Example: "L", "N", ""
        /// gives "L N", and an empty last name with "N" gives " N".
        /// </summary>
        public override string ToString()
        {
            var lastName = string.IsNullOrEmpty(LastName) ? string.Empty : LastName;
            var name = string.IsNullOrEmpty(Name) ? string.Empty : $" {Name}";
            var paternalName = string.IsNullOrEmpty(PaternalName) ? string.Empty : $" {PaternalName}";

            return $"{lastName}{name}{paternalName}";
        }
    }
}
