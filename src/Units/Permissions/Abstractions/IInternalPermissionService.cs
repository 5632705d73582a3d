/*
 * Declares setters for a Cabinet and a RoleEnum, the same types that IPermissionService exposes
 * through its read-only Cabinet and Role properties.
 */
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Users.Enums;

namespace welbeTra.Core.Units.Permissions.Abstractions
{
    public interface IInternalPermissionService
    {
        void SetCabinet(Cabinet cabinet);

        void SetUserRole(RoleEnum role);
    }
}
