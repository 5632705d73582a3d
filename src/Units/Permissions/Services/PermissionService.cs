/*
 * Holds the current cabinet and user role, restores both from settings at construction and writes
 * each back whenever it is set. The derived members are sync items, PBX editing, per-item editing
 * and assignable roles. They are recomputed from those two values on every access, so they follow
 * a SetCabinet or SetUserRole call at once.
 */
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Permissions.Enums;
using welbeTra.Core.Units.Permissions.Factories;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Models;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Permissions.Services
{
    public class PermissionService : IPermissionService, IInternalPermissionService
    {
        private readonly ISettingsBaseService _settingsBaseService;

        public PermissionService(ISettingsBaseService settingsBaseService)
        {
            _settingsBaseService = settingsBaseService;

            // With nothing saved, the service starts with Cabinet.Default and RoleEnum.Default,
            // for which both factories return empty lists.
            Cabinet = _settingsBaseService.Get(defaultValue: Cabinet.Default, key: "Cabinet");
            Role = _settingsBaseService.Get(defaultValue: RoleEnum.Default, key: "Role");
        }

        public Cabinet Cabinet { get; private set; }

        public RoleEnum Role { get; private set; }

        public List<DataItem> SyncItems => SyncItemsFactory.GetSyncItems(Cabinet);

        public void SetCabinet(Cabinet cabinet)
        {
            Cabinet = cabinet;
            _settingsBaseService.Set(cabinet, key: "Cabinet");
        }

        public void SetUserRole(RoleEnum role)
        {
            Role = role;
            _settingsBaseService.Set(role, key: "Role");
        }

        public bool CanEditPbx => Cabinet == Cabinet.CallCenter;

        /// <summary>
        /// Edit rights depend on the role alone, not on the cabinet.
        /// </summary>
        public bool CanEditData(DataItem item)
        {
            return EditItemsHelper.CanEditItem(item, Role);
        }

        public List<UserRole> UserRoles => UserRoleFactory.GetUserRoles(Role);
    }
}
