/*
 * Keeps a fixed table of seven user roles with translated display names. It answers which roles a
 * given role may see or assign, and looks up the table entry for a single role. The table is built
 * once, when the class is first used, so names are translated at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Permissions.Factories
{
    public static class UserRoleFactory
    {
        private static readonly List<UserRole> UserRoles = new List<UserRole>()
        {
            new UserRole(){Role = RoleEnum.Administrator, Name = Translator.GetText("AdministratorString")},
            new UserRole(){Role = RoleEnum.Director, Name = Translator.GetText("DirectorString")},
            new UserRole(){Role = RoleEnum.HeadOfCallCenter, Name = Translator.GetText("HeadOfCallCenterString")},
            new UserRole(){Role = RoleEnum.CallCenterManager, Name = Translator.GetText("CallCenterManagerString")},
            new UserRole(){Role = RoleEnum.RegionalManager, Name = Translator.GetText("RegionalManagerString")},
            new UserRole(){Role = RoleEnum.Nurse, Name = Translator.GetText("NurseString")},
            new UserRole(){Role = RoleEnum.MobileNurse, Name = Translator.GetText("MobileNurseString")},
        };

        public static List<UserRole> GetUserRoles(RoleEnum role)
        {
            switch (role)
            {
                // Administrator gets every role but its own, which is six entries. Director also
                // loses Director, leaving five: HeadOfCallCenter, CallCenterManager,
                // RegionalManager, Nurse and MobileNurse.
                case RoleEnum.Administrator: return UserRoles.Where(x => x.Role != RoleEnum.Administrator).ToList();
                case RoleEnum.Director: return UserRoles.Where(x => x.Role != RoleEnum.Administrator && x.Role != RoleEnum.Director).ToList();
                // The result keeps table order, not the order of the conditions:
                // CallCenterManager, RegionalManager, Nurse, MobileNurse.
                case RoleEnum.HeadOfCallCenter: return UserRoles.Where(x => x.Role == RoleEnum.CallCenterManager || x.Role == RoleEnum.RegionalManager || x.Role == RoleEnum.MobileNurse || x.Role == RoleEnum.Nurse).ToList();
                case RoleEnum.RegionalManager: return UserRoles.Where(x => x.Role == RoleEnum.MobileNurse).ToList();
                // CallCenterManager, Nurse, MobileNurse and any role without a case get an empty
                // list.
                default: return new List<UserRole>();
            }
        }

        public static UserRole GetCurrentRole(RoleEnum role)
        {
            // Returns null for any role outside the table, such as RoleEnum.Default.
            return UserRoles.FirstOrDefault(x => x.Role == role);
        }
    }
}
