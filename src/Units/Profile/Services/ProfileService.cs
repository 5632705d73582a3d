/*
 * Keeps the user's profile and department ids in memory and mirrors every change to settings, so
 * the constructor can restore both later. SyncProfile and TryGetProfile both fetch the profile
 * through the API service and store it on success. Only SyncProfile also refreshes the department
 * ids, and only TryGetProfile passes the error key back. On failure neither method touches the
 * stored values. Logout clears the profile but leaves the department ids in place.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Profile.API.Abstractions;
using welbeTra.Core.Units.Profile.Models;
using welbeTra.Core.Units.Users.Enums;

namespace welbeTra.Core.Units.Profile.Services
{
    public class ProfileService : IProfileService
    {
        private readonly ISettingsBaseService _settingsBaseService;

        private readonly IProfileApiService _profileApiService;

        private Models.Profile _profile;

        private List<string> _userDepartments;

        public ProfileService(
            ISettingsBaseService settingsBaseService,
            IProfileApiService profileApiService)
        {
            _settingsBaseService = settingsBaseService;
            _profileApiService = profileApiService;

            _profile = _settingsBaseService.Get<Models.Profile>(key: "Profile");
            _userDepartments = _settingsBaseService.Get<List<string>>(key: "UserDepartmentIds");
        }

        public Models.Profile Profile
        {
            get { return _profile; }
            // The setter is private, so only this class changes the profile, and every change is
            // persisted, including the null set by Logout.
            private set
            {
                _profile = value;

                _settingsBaseService.Set(value, key: "Profile");
            }
        }

        public List<string> UserDepartmentIds
        {
            get { return _userDepartments; }
            set
            {
                _userDepartments = value;

                _settingsBaseService.Set(value, key: "UserDepartmentIds");
            }
        }

        public async Task<bool> SyncProfile()
        {
            var profileResult = await _profileApiService.GetProfile();

            if (!profileResult.OperationSucceeded)
                return false;

            Profile = profileResult.Result;
            // A successful call with a null profile or a null id list stores an empty list rather
            // than null.
            UserDepartmentIds = Profile?.DepartmentIds ?? new List<string>();

            return true;
        }

        public async Task<TryApiResult<Models.Profile>> TryGetProfile()
        {
            var profileResult = await _profileApiService.GetProfile();

            if (!profileResult.OperationSucceeded)
                return TryApiResult.Unsucceed<Models.Profile>(profileResult.ErrorKey);

            Profile = profileResult.Result;

            // Returns the profile just fetched, which is now also the stored one.
            return TryApiResult.Create(true, profileResult.Result);
        }

        public void Logout()
        {
            Profile = null;
        }
    }
}
