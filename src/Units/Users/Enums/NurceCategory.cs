/*
 * Defines categories with None first, so it is the zero default value.
 */
namespace welbeTra.Core.Units.Users.Enums
{
    public enum NurceCategory
    {
        None,
        NurceCategory0,
        NurceCategory1,
        NurceCategory5
    }
}
