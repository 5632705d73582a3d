/*
 * Requests the current user's profile from the private REST API. It posts an empty object as the
 * request body under the profile command name and returns the wrapped result as it comes back from
 * the REST service.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Profile.API.Abstractions;

namespace welbeTra.Core.Units.Profile.API.Services
{
    public class ProfileApiService : IProfileApiService
    {
        private readonly IPrivateRestApiService _privateRestApiService;

        public ProfileApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        public Task<TryApiResult<Models.Profile>> GetProfile()
        {
            var data = new object();

            return
                _privateRestApiService.TryPostAsyncWithoutConnectivity<object, Models.Profile>
                    (data, "300", ProfileApiCommand.GetProfile.Name);
        }
    }
}
