/*
 * Reads user data through a shared data context service: paged user lists, single users, search
 * results, mobile nurse lists, department membership, service zones and addresses. Methods that
 * need their own row shape send SQL text with ? placeholders through the service's query wrapper
 * and map rows to view types. Single-entity lookups instead go to a repository with a predicate.
 * Queries with a variable number of filters or ids format a fragment into a template's {0} slot
 * and collect the arguments in the same order as the placeholders they fill. The class holds no
 * state besides the injected service.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Units.Users.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Enums;
using System;
using System.Linq;
using welbeTra.Core.Common.Extensions;

namespace welbeTra.Core.Units.Users.Services.Implementation
{
    internal class UserCacheService : IUserCacheService
    {
        /// <summary>
        /// Single source of both the raw query wrapper and the repositories used below.
        /// </summary>
        readonly IDataContextService _dataContextService;
        /// <summary>
        /// The LEFT JOIN keeps users who have no profile row, with null name columns. The two
        /// placeholders are bound in order: limit, then offset.
        /// </summary>
        readonly string UsersQuery = @"SELECT 
                user.Id as Id, 
                user.Login as Login,
                user.Role as Role,
                user.IsActive as IsActive,
                profile.Name as Name,
                profile.PaternalName as PaternalName,
                profile.LastName as LastName
            FROM Users user
            LEFT JOIN UserProfiles profile ON (profile.UserId = user.Id) 
            ORDER BY profile.Name collate UTF8CI Limit ? offset ?";
        readonly string UserQuery = @"SELECT 
                user.Id as Id, 
                user.Login as Login,
                user.Role as Role,
                user.IsActive as IsActive,
                profile.Name as Name,
                profile.PaternalName as PaternalName,
                profile.LastName as LastName
            FROM Users user
            LEFT JOIN UserProfiles profile ON (profile.UserId = user.Id) 
            WHERE user.Id = ?";
        /// <summary>
        /// The {0} slot takes one ? per requested id, built in GetUsersByIds.
        /// </summary>
        readonly string GetUsersByIdsQuery = @"SELECT 
                user.Id as Id, 
                user.Login as Login,
                user.Role as Role,
                user.IsActive as IsActive,
                profile.Name as Name,
                profile.PaternalName as PaternalName,
                profile.LastName as LastName
            FROM Users user
            LEFT JOIN UserProfiles profile ON (profile.UserId = user.Id) 
            WHERE user.Id IN ({0})";
        /// <summary>
        /// The {0} slot sits right after the role literal, so each fragment put there must begin
        /// with " AND". The UserDepartments join exists only so the department filter has a column
        /// to test.
        /// </summary>
        readonly string MobileNurceForQuery = @"SELECT 
                user.Id as Id, 
                user.NurceCategory as NurceCategory,
                profile.Name as Name,
                profile.PaternalName as PaternalName,
                profile.LastName as LastName,
                serviceZone.Lat as ServiceZoneLat,
                serviceZone.Lon as ServiceZoneLon,
                serviceZone.Distance as ServiceZoneDistance
            FROM Users user
            LEFT JOIN UserProfiles profile ON (profile.UserId = user.Id)
            LEFT JOIN UserDepartments userdepartment ON (user.Id = userdepartment.UserId)
            LEFT JOIN ServiceZones serviceZone ON (serviceZone.UserId = user.Id)
            WHERE user.Role = 7{0} AND user.IsActive = 1";
        /// <summary>
        /// The {0} slot takes the whole WHERE condition. GROUP BY user.Id folds the extra rows that
        /// the UserDepartments join gives a user in several departments back into one row.
        /// </summary>
        readonly string SearchUsersQuery = @"SELECT 
                user.Id as Id, 
                user.Login as Login,
                user.Role as Role,
                user.IsActive as IsActive,
                profile.Name as Name,
                profile.PaternalName as PaternalName,
                profile.LastName as LastName
            FROM Users user
            LEFT JOIN UserProfiles profile ON (profile.UserId = user.Id)
            LEFT JOIN UserDepartments ON (UserDepartments.UserId = user.Id)
            WHERE {0}
            GROUP By user.Id
            ORDER BY profile.Name collate UTF8CI Limit ? offset ?";

        /// <summary>
        /// The WHERE test on UserDepartments drops departments with no row for this user, so only
        /// that user's departments come back.
        /// </summary>
        readonly string GetUserDepartmentsQuery = @"SELECT *
				FROM Departments
				LEFT JOIN UserDepartments ON (`UserDepartments`.`DepartmentId` = `Departments`.`Id`)
				WHERE `UserDepartments`.`UserId` = ?";

        /// <summary>
        /// Returns only those of the given user ids that have a row for the department, so callers
        /// can tell which users belong to it.
        /// </summary>
        readonly string GetUserDepartmentIdsQuery = @"SELECT 
                userDepartment.UserId as UserId
            FROM UserDepartments userDepartment
            WHERE userDepartment.UserId IN ({0}) AND userDepartment.DepartmentId = ?";

        public UserCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<List<UserView>> GetUsers(int limit, int offset)
        {
            return _dataContextService.QueryWrapper.QueryAsync<UserView>(UsersQuery, limit, offset);
        }

        public Task<UserProfileEntity> GetUserProfile(string userId)
        {
            return _dataContextService.UserProfilesRepository.Get(x => x.UserId == userId);
        }

        public Task<List<UserScheduleVeiw>> GetMobileNurces(string departmentId = null, string cityId = null)
        {
            // With both filters the SQL ends "Role = 7 AND userdepartment.DepartmentId = ? AND
            // user.ResponsibleCityId = ? AND user.IsActive = 1", and args holds department then
            // city. With neither, only the role and active tests remain.
            var condition = string.Empty;
            var args = new List<object>();
            if (!string.IsNullOrEmpty(departmentId))
            {
                condition += " AND userdepartment.DepartmentId = ?";
                args.Add(departmentId);
            }

            if (!string.IsNullOrEmpty(cityId))
            {
                condition += " AND user.ResponsibleCityId = ?";
                args.Add(cityId);
            }

            return _dataContextService.QueryWrapper.QueryAsync<UserScheduleVeiw>(string.Format(MobileNurceForQuery, condition), args.ToArray());
        }

        public Task<List<UserView>> SearchUsers(string query, int limit, int offset, RoleEnum role, string departmentId = null, bool? isActive = null)
        {
            if (query == null)
                query = string.Empty;
            // Repeated spaces give no empty parts: "ann  lee" gives "ann" and "lee", and so 8
            // pattern arguments. An empty query gives one empty part, "%%", which matches any
            // non-null column value.
            var queryParts = query.SearchWords();
            var args = new List<object>();
            foreach (var queryPart in queryParts)
            {
                var pattern = $"%{queryPart.ToUpper()}%";
                args.AddRange(new object[] { pattern, pattern, pattern, pattern });
            }
            // Each word gives a group of four LIKE tests. Groups are joined by OR, so a user
            // matches if any word appears in any of the four columns.
            var condition = string.Join(" OR ", queryParts
                .Select(queryPart => @"UPPER(profile.LastName) LIKE ? OR UPPER(Name) LIKE ? OR UPPER(profile.PaternalName) LIKE ?
                    OR UPPER(user.Login) LIKE ?"));
            // The parentheses are needed because AND binds tighter than OR. Without them, the
            // filters added below would apply only to the last LIKE group.
            condition = $"({condition})";
            if (role != RoleEnum.Default)
            {
                // RoleEnum.Default means no role filter. Otherwise the numeric role value is
                // written straight into the SQL as a quoted literal, so no argument is added.
                condition += $" AND user.Role = '{(int)role}'";
            }

            if (isActive != null)
            {
                // A null isActive leaves activity unfiltered. True becomes "IsActive = 1" and
                // false "IsActive = 0", inlined with no argument.
                condition += $" AND IsActive = {((bool) isActive ? 1 : 0)}";
            }

            if (!string.IsNullOrEmpty(departmentId))
            {
                condition += " AND UserDepartments.DepartmentId = ?";
                // The department ? comes after all LIKE placeholders in the condition, so its
                // argument must follow the patterns.
                args.Add(departmentId);
            }

            // Limit and offset fill the last two placeholders in the template, after the whole
            // condition.
            args.Add(limit);
            args.Add(offset);
            return _dataContextService.QueryWrapper.QueryAsync<UserView>(string.Format(SearchUsersQuery, condition), args.ToArray());
        }

        public Task<UserEntity> GetUser(string userId)
        {
            return _dataContextService.UsersRepository.Get(x => x.Id == userId);
        }

        public async Task<UserView> GetUserView(string userId)
        {
            var res = await _dataContextService.QueryWrapper.QueryAsync<UserView>(UserQuery, userId);
            // Null when no user has this id.
            return res.FirstOrDefault();
        }

        public async Task<List<DepartmentEntity>> GetUserDepartments(string userId)
        {
            var res = await _dataContextService.QueryWrapper.QueryAsync<DepartmentEntity>(GetUserDepartmentsQuery, userId);
            return res;
        }
        public Task<List<UserDepartmentIdView>> GetUserDepartmentIds(List<string> userIds, string departmentId)
        {
            // For three ids this gives "?,?,?", one placeholder per id.
            var ids = string.Join(",", userIds.Select(x => "?"));
            var args = userIds.Cast<object>().ToList();
            // The department id is added last, to match the ? after the IN list.
            args.Add(departmentId);
            return _dataContextService.QueryWrapper.QueryAsync<UserDepartmentIdView>(string.Format(GetUserDepartmentIdsQuery, ids), args.ToArray());
        }

        public Task<ServiceZoneEntity> GetUserServiceZone(string userId)
        {
            return _dataContextService.ServiceZonesRepository.Get(x => x.UserId == userId);
        }

        public Task<List<UserAddressEntity>> GetUserAddresses(string userId)
        {
            return _dataContextService.UserAddressesRepository.GetAll(x => x.UserId == userId);
        }

        public Task<List<UserView>> GetUsersByIds(IEnumerable<string> ids)
        {
            // Ids are boxed into an object array so they can be passed as the query arguments, one
            // per placeholder built on the next line.
            var idList = ids.Cast<object>().ToArray();
            var idString = string.Join(",", idList.Select(x => "?"));
            return _dataContextService.QueryWrapper.QueryAsync<UserView>(string.Format(GetUsersByIdsQuery, idString), idList);
        }
    }
}
