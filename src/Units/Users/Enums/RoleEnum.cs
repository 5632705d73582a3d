/*
 * Defines user roles numbered from zero; Default is what an unset field holds.
 */
namespace welbeTra.Core.Units.Users.Enums
{
    public enum RoleEnum
    {
        Default, 
        Administrator,
        Director,
        HeadOfCallCenter,
        CallCenterManager,
        RegionalManager,
        Nurse,
        MobileNurse,
    }
}
