/*
 * Declares read access to permission state: the current cabinet and role, the user's role list,
 * and the data items to sync. It also exposes a PBX edit flag and a per-item edit check that takes
 * a DataItem.
 */
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Models;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Permissions.Abstractions
{
	public interface IPermissionService
    {
        Cabinet Cabinet { get; }

        List<DataItem> SyncItems { get; }

        bool CanEditData(DataItem item);

        RoleEnum Role { get; }

        List<UserRole> UserRoles { get; }

        bool CanEditPbx { get; }
	}
}
