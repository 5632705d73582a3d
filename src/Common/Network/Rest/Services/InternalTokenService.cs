/*
 * Keeps the current JWT in memory and gets a new one by logging in with stored credentials when
 * the token is missing or invalid. RefreshToken hands callers that arrive while a login is still
 * running the same pending task, so they do not start a second login. A failed login returns an
 * unsuccessful result, and two specific error keys also trigger an automatic logout through the
 * notification hub. ResetSessionToken and SetToken replace the in-memory token directly, while
 * Clean clears only the timeless token held by another service.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models;
using welbeTra.Core.Units.Authorization.Abstractions;
using welbeTra.Core.Units.Authorization.Api.Abstractions;
using System.Threading.Tasks;


namespace welbeTra.Core.Common.Network.Rest.Services
{
    internal class InternalTokenService : ITokenService, IInternalTokenService
    {
        public JWToken JWToken { get; private set; }

        /// <summary>
        /// Most recent login task, kept so that callers arriving while it is still running share it
        /// instead of issuing another login.
        /// </summary>
        private Task<TryResult<JWToken>> _tokenRefreshTask;
        private readonly ICredentialsAccessService _credentialsAccessService;
        private readonly IAuthorizationApiService _authorizationApiService;
        private readonly ITimelessTokenService _timelessTokenService;
        private readonly IInternalNotificationHubService _notificationHubService;

        public InternalTokenService(
            ICredentialsAccessService credentialsAccessService,
            IAuthorizationApiService authorizationApiService,
            ITimelessTokenService timelessTokenService,
            IInternalNotificationHubService notificationHubService)
        {
            _credentialsAccessService = credentialsAccessService;
            _authorizationApiService = authorizationApiService;
            _timelessTokenService = timelessTokenService;
            _notificationHubService = notificationHubService;
        }

        public Task<TryResult<JWToken>> RefreshToken()
        {
            if (JWToken != null && JWToken.IsValid)
            {
                // Even with a valid token, a still-running refresh task is returned, so the caller
                // receives the newer login result rather than the current token.
                return _tokenRefreshTask != null && !_tokenRefreshTask.IsCompleted
                    ? _tokenRefreshTask
                    : Task.FromResult(TryResult.Create(true, JWToken));
            }
            else
            {
                // A null task counts as completed here, so the first call without a valid token
                // starts a login, and a running task is reused.
                if (_tokenRefreshTask?.IsCompleted ?? true)
                {
                    _tokenRefreshTask = RefreshTokenInternal();
                }

                return _tokenRefreshTask;
            }
        }

        private async Task<TryResult<JWToken>> RefreshTokenInternal()
        {
            var credentials = _credentialsAccessService.Credentials;
            // Without stored credentials no login is attempted and the result is simply
            // unsuccessful.
            if (credentials == null)
            {
                return TryResult.Unsucceed<JWToken>();
            }

            var result = await _authorizationApiService.Login(credentials.Login, credentials.Password).ConfigureAwait(false);
            if (!result.OperationSucceeded)
            {
                // Only these two error keys force a logout; any other failure just returns
                // unsuccessful and leaves the current JWToken unchanged.
                if (result.ErrorKey == "invalid_activation")
                {
                    _notificationHubService.AutoLogout(LogoutType.InvalidActivation);
                }
                if (result.ErrorKey == "invalid_credentials")
                {
                    _notificationHubService.AutoLogout(LogoutType.InvalidCredentials);
                }
                return TryResult.Unsucceed<JWToken>();
            }

            // The stored token is replaced only after a successful login.
            JWToken = new JWToken(result.Result.Token);
            return TryResult.Create(true, JWToken);
        }

        public void ResetSessionToken()
        {
            JWToken = null;
        }

        public void Clean()
        {
            _timelessTokenService.TimelessToken = null;
        }

        public void SetToken(string token)
        {
            // A null or empty token is ignored, so the existing JWToken stays in place.
            if (string.IsNullOrEmpty(token)) return;

            JWToken = new JWToken(token);
        }
    }
}
