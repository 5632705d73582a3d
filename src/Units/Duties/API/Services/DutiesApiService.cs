/*
 * Sends duty requests to the remote service through the private REST service. Each call is a POST
 * that names a command from DutiesApiCommand and passes the same "403" string and an empty string
 * as further arguments.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Duties.API.Abstractions;
using welbeTra.Core.Units.Duties.DTO;
using welbeTra.Core.Units.Duties.Models;

namespace welbeTra.Core.Units.Duties.API.Services
{
    public class DutiesApiService : IDutiesApiService
    {
        private readonly IPrivateRestApiService _privateRestApiService;

        public DutiesApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        /// <summary>
        /// Posts an empty object as the body, so only the command name selects this request; the
        /// response carries a list of duties.
        /// </summary>
        public Task<TryApiResult<GetDutiesResponse>> GetOpenDuties()
        {
            return _privateRestApiService.TryPostAsync<object, GetDutiesResponse>(new object(),
                403.ToString(), DutiesApiCommand.GetDuties.Name, "");
        }

        public Task<TryApiResult<GetDutyResponse>> GetDuty(GetDutyData dutyData)
        {
            return _privateRestApiService.TryPostAsync<GetDutyData, GetDutyResponse>(dutyData,
                403.ToString(), DutiesApiCommand.GetDuty.Name, "");
        }

        /// <summary>
        /// Unlike the two reads, this goes through the offline-capable post, so it returns a
        /// TryOfflineApiResult.
        /// </summary>
        public Task<TryOfflineApiResult<SaveDutyResponse>> SaveDuty(Duty duty)
        {
            return _privateRestApiService.TryPostAsyncWithOffline<Duty, SaveDutyResponse>(duty,
                403.ToString(), DutiesApiCommand.SaveDuty.Name, "");
        }
    }
}
