/*
 * Declares asynchronous user reads: limit-and-offset pages and searches, single lookups by user id
 * for entity, profile, view, zone, departments and addresses, and lookups by id collections.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Enums;

namespace welbeTra.Core.Units.Users.Services.Abstractions
{
    public interface IUserCacheService
    {
        Task<List<UserView>> GetUsers(int limit, int offset);

        Task<UserEntity> GetUser(string userId);

        Task<UserProfileEntity> GetUserProfile(string userId);

        /// <summary>
        /// Role is required here, while department and active state default to null.
        /// </summary>
        Task<List<UserView>> SearchUsers(string query, int limit, int offset, RoleEnum role, string departmentId = null, bool? isActive = null);

        Task<UserView> GetUserView(string userId);

        Task<List<DepartmentEntity>> GetUserDepartments(string userId);

        Task<List<UserDepartmentIdView>> GetUserDepartmentIds(List<string> userIds, string departmentId);

        Task<ServiceZoneEntity> GetUserServiceZone(string userId);

        Task<List<UserAddressEntity>> GetUserAddresses(string userId);

        /// <summary>
        /// Both filters default to null, so the call may be made with no arguments.
        /// </summary>
        Task<List<UserScheduleVeiw>> GetMobileNurces(string departmentId = null, string cityId = null);

        Task<List<UserView>> GetUsersByIds(IEnumerable<string> ids);
    }
}
