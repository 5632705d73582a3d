/*
 * Declares one async API call returning the profile model inside a TryApiResult.
 */
using welbeTra.Core.Common.Models;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Profile.API.Abstractions
{
    public interface IProfileApiService
    {
        Task<TryApiResult<Models.Profile>> GetProfile();
    }
}
