/*
 * Query row that carries only a user id.
 */
namespace welbeTra.Core.Units.Users.DbViews
{
    public class UserDepartmentIdView
    {
        public string UserId { get; set; }
    }
}
