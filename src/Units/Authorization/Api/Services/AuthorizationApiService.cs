using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Authorization.Abstractions;
using welbeTra.Core.Units.Authorization.Api.Abstractions;
using welbeTra.Core.Units.Authorization.DTO;

namespace welbeTra.Core.Units.Authorization.Api.Services
{
    /// <summary>
    /// Authorization API service.
    /// </summary>
    public class AuthorizationApiService : IAuthorizationApiService
    {
        /// <summary>
        /// The auth rest API service.
        /// </summary>
        private readonly IAuthRestApiService _authRestApiService;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthorizationApiService"/> class.
        /// </summary>
        /// <param name="authRestApiService">Auth rest API service.</param>
        public AuthorizationApiService(IAuthRestApiService authRestApiService)
        {
            _authRestApiService = authRestApiService;
        }

        /// <summary>
        /// Login the specified login and password.
        /// </summary>
        /// <returns>The login.</returns>
        /// <param name="login">Login.</param>
        /// <param name="password">Password.</param>
        public Task<TryApiResult<AuthorizationResponse>> Login(string login, string password)
        {
            // Sends the credentials as a JSON body to the login command. The expected status is
            // passed as the text "200", built from HttpStatusCode.OK. Any other outcome comes back
            // through the result's OperationSucceeded and ErrorKey rather than as an exception.
            return _authRestApiService.TryPostAsync<AuthorizationData, AuthorizationResponse>(
                new AuthorizationData(login, password),
                ((int) System.Net.HttpStatusCode.OK).ToString(),
                AuthorizationApiCommand.Login.Name,
                "");
        }
    }
}
