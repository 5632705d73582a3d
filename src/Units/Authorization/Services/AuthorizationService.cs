using System;
using System.Threading.Tasks;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Settings;
using welbeTra.Core.Units.Authorization.Abstractions;
using welbeTra.Core.Units.Authorization.Api.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Users.Enums;

namespace welbeTra.Core.Units.Authorization.Services
{
    /// <summary>
    /// Authorization service.
    /// </summary>
    public class AuthorizationService : IAuthorizationService
    {
        /// <summary>
        /// The authorization API service.
        /// </summary>
        private readonly IAuthorizationApiService _authorizationApiService;

        /// <summary>
        /// The credentials storage service.
        /// </summary>
        private readonly ICredentialsStorageService _credentialsStorageService;

        /// <summary>
        /// The token service.
        /// </summary>
        private readonly IInternalTokenService _internalTokenService;

        /// <summary>
        /// The internal permission service.
        /// </summary>
        private readonly IInternalPermissionService _internalPermissionService;

        /// <summary>
        /// The profile service.
        /// </summary>
        private readonly IProfileService _profileService;

        /// <summary>
        /// The data clean service.
        /// </summary>
        private readonly IDataCleanService _dataCleanService;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AuthorizationService"/> class.
        /// </summary>
        /// <param name="authorizationApiService">
        /// The authorization API service.
        /// </param>
        /// <param name="credentialsStorageService">
        /// The credentials storage service.
        /// </param>
        /// <param name="internalTokenService">
        /// The internal token service.
        /// </param>
        /// <param name="internalPermissionService">
        /// The internal permission service.
        /// </param>
        /// <param name="profileService">
        /// The profile service.
        /// </param>
        /// <param name="dataCleanService">
        /// The data clean service.
        /// </param>
        public AuthorizationService(
            IAuthorizationApiService authorizationApiService,
            ICredentialsStorageService credentialsStorageService,
            IInternalTokenService internalTokenService,
            IInternalPermissionService internalPermissionService,
            IProfileService profileService, 
            IDataCleanService dataCleanService)
        {
            _authorizationApiService = authorizationApiService;
            _credentialsStorageService = credentialsStorageService;
            _internalTokenService = internalTokenService;
            _internalPermissionService = internalPermissionService;
            _profileService = profileService;
            _dataCleanService = dataCleanService;
        }

        /// <summary>
        /// Login the specified login and password.
        /// </summary>
        /// <returns>The login.</returns>
        /// <param name="login">Login.</param>
        /// <param name="password">Password.</param>
        public async Task<TryResult<string>> Login(string login, string password)
        {
            // A failed API call returns its ErrorKey before anything local changes.
            var result = await _authorizationApiService.Login(login, password);
            if (!result.OperationSucceeded)
            {
                return TryResult.Create(false, result.ErrorKey);
            }
            // The token is set before the profile is fetched. If that fetch fails, the token stays
            // set, but credentials and role are not stored.
            _internalTokenService.SetToken(result.Result.Token);
            var profile = await _profileService.TryGetProfile();
            if (!profile.OperationSucceeded)
            {
                return TryResult.Create(false, profile.ErrorKey);
            }
            // If the departments differ from the previous user's, all account data is wiped.
            // Otherwise only the user tables are cleared, so the rest of the cached data is kept.
            if (!CheckPrevUserDepartments(profile.Result, result.Result.Role))
            {
                await _dataCleanService.CleanData();
            }
            else
            {
                await _dataCleanService.DeleteUsers();
            }
            // Credentials and role are saved only after the cleanup has finished, so a login that
            // fails earlier never persists them.
            _credentialsStorageService.SetCredentials(login, password);
            _internalPermissionService.SetUserRole(result.Result.Role);
            // Success reuses the API result's ErrorKey rather than supplying a new one.
            return TryResult.Create(true, result.ErrorKey);
        }

        /// <summary>
        /// Checks the prev user departments.
        /// </summary>
        /// <returns><c>true</c>, if prev user departments was checked, <c>false</c> otherwise.</returns>
        /// <param name="profile">Profile.</param>
        /// <param name="role">Role.</param>
        private bool CheckPrevUserDepartments(Profile.Models.Profile profile, RoleEnum role)
        {
            // Administrators always count as a match, so their login never triggers a full wipe.
            if (role == RoleEnum.Administrator)
            {
                return true;
            }
            // With no stored department list, for example on a first login, the departments count
            // as unchanged.
            if (_profileService.UserDepartmentIds == null)
            {
                return true;
            }
            // Compares the new profile's department ids with the stored ones. A false result makes
            // Login wipe all data.
            return profile.DepartmentIds.UnorderedEqual(_profileService.UserDepartmentIds);
        }
    }
}
