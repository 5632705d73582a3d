/*
 * Sends user requests to the server as POST calls through the injected private REST service and
 * returns the service's TryApiResult without touching it. Each call passes the same numeric
 * service id as a string, a command name from UserApiCommand and an empty string as the last
 * argument. The fetch calls send small request objects and read GetUsersResponse. Add and edit
 * send the whole User object and read AddEditUserResponse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Users.API.Abstractions;
using welbeTra.Core.Units.Users.DTO;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Users.API.Services
{
    public class UsersApiService : IUsersApiService
    {
        /// <summary>
        /// Sent in string form on every call below, so changing it moves all four commands to
        /// another service.
        /// </summary>
        const int UsersServiceId = 308;

        readonly IPrivateRestApiService _privateRestApiService;

        public UsersApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        /// <summary>
        /// Asks for users updated after the given timestamp; the request also carries the page size
        /// from AppSettings.DefaultPageSize.
        /// </summary>
        public Task<TryApiResult<GetUsersResponse>> GetUsers(long updatedTimestamp)
        {
            var serviceID = UsersServiceId.ToString();
            return _privateRestApiService.TryPostAsync<GetUpdatedUsersData, GetUsersResponse>(new GetUpdatedUsersData(updatedTimestamp), serviceID,
                UserApiCommand.GetUpdatedUsers.Name, string.Empty);
        }

        /// <summary>
        /// Takes a list of ids and reads the same response type as GetUsers, so callers parse both
        /// the same way.
        /// </summary>
        public Task<TryApiResult<GetUsersResponse>> GetUser(List<string> ids)
        {
            var serviceID = UsersServiceId.ToString();
            return _privateRestApiService.TryPostAsync<GetUsersData, GetUsersResponse>(new GetUsersData(ids), serviceID,
                UserApiCommand.GetUsers.Name, string.Empty);
        }

        /// <summary>
        /// The User object itself is the request body; the reply gives back an id and an updated
        /// timestamp.
        /// </summary>
        public Task<TryApiResult<AddEditUserResponse>> AddUser(User userData)
        {
            var serviceID = UsersServiceId.ToString();
            return _privateRestApiService.TryPostAsync<User, AddEditUserResponse>(userData, serviceID,
                UserApiCommand.AddUser.Name, string.Empty);
        }

        public Task<TryApiResult<AddEditUserResponse>> EditUser(User userData)
        {
            var serviceID = UsersServiceId.ToString();
            return _privateRestApiService.TryPostAsync<User, AddEditUserResponse>(userData, serviceID,
                UserApiCommand.EditUser.Name, string.Empty);
        }
    }
}
