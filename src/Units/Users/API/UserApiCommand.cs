/*
 * Holds the user-related API commands as fixed static instances, each pairing an integer with a
 * snake_case name that goes to the TypesafeEnum base, so callers pick a named instance rather than
 * raw strings.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Users.API
{
    internal class UserApiCommand : TypesafeEnum
    {
        public static readonly UserApiCommand GetUpdatedUsers = new UserApiCommand(1, "get_updated_users");
        public static readonly UserApiCommand GetUsers = new UserApiCommand(2, "get_users");
        public static readonly UserApiCommand AddUser = new UserApiCommand(3, "add_user");
        public static readonly UserApiCommand EditUser = new UserApiCommand(4, "edit_user");
        public static readonly UserApiCommand OnUpdateUser = new UserApiCommand(4, "update_user");
        /// <summary>
        /// Public, so other code can build commands beyond the static ones listed here.
        /// </summary>
        public UserApiCommand(int value, string name) : base(value, name)
        {
        }
    }
}
