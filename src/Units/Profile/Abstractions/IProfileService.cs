/*
 * Declares profile access: an async fetch, the current Profile, a settable list of department ids,
 * an async sync yielding a bool, and a synchronous logout.
 */
using welbeTra.Core.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Profile.Abstractions
{
    public interface IProfileService
    {
        Task<TryApiResult<Models.Profile>> TryGetProfile();

        Models.Profile Profile { get; }

        List<string> UserDepartmentIds { get; set; }

        Task<bool> SyncProfile();

        void Logout();
    }
}
