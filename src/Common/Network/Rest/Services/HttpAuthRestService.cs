/*
 * Runs authenticated HTTP calls. Each one first asks the token service to refresh the JWT, then
 * sends the request with headers built from the token the service now holds. GET, POST, file
 * download and file upload go through the connectivity service, while one POST variant goes
 * through the rest client service instead. Shorter overloads forward to the full overload, passing
 * null progress and CancellationToken.None. Except for file upload, which hands back the
 * connectivity result as is, any failure becomes a bare unsucceeded TryResult.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.DTO;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Common.Network.Rest.Extensions;
using welbeTra.Core.Common.Network.Rest.Models;
using welbeTra.Core.Common.Network.Rest.Models.File;
using welbeTra.Core.Common.Network.Rest.Models.Progress;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.Common.Network.Rest.Services
{
    /// <summary>
    /// Keeps no state beyond the three injected services. The token service is both refreshed and
    /// read, so the token must be read only after RefreshToken has completed.
    /// </summary>
    internal class HttpAuthRestService : IHttpAuthRestService
    {
        /// <summary>
        /// Used twice per call: once to refresh, then again to read JWToken when building the
        /// server headers.
        /// </summary>
        private readonly ITokenService _tokenService;
        private readonly IHttpClientConnectivityService _httpClientConnectivityServiceService;
        /// <summary>
        /// Used only by the TryPostAsyncWithoutConnectivity overloads; every other request goes
        /// through the connectivity service.
        /// </summary>
        private readonly IRestClientService _restClientService;

        public HttpAuthRestService(ITokenService tokenService, IHttpClientConnectivityService httpClientConnectivityServiceService, IRestClientService restClientService)
        {
            _tokenService = tokenService;
            _httpClientConnectivityServiceService = httpClientConnectivityServiceService;
            _restClientService = restClientService;
        }

        public Task<TryResult<TResponse>> TryFetchFileAsync<TRequest, TResponse>(TRequest data, string url)
            where TResponse : FileResponse, new()
        {
            return TryFetchFileAsync<TRequest, TResponse>(data, url, null, CancellationToken.None);
        }

        public Task<TryResult<TResponse>> TryFetchFileAsync<TRequest, TResponse>(TRequest data, string url, IProgress<ProgressDownloadBytes> progress)
            where TResponse : FileResponse, new()
        {
            return TryFetchFileAsync<TRequest, TResponse>(data, url, progress, CancellationToken.None);
        }

        public async Task<TryResult<TResponse>> TryFetchFileAsync<TRequest, TResponse>(
            TRequest data,
            string url,
            IProgress<ProgressDownloadBytes> progress,
            CancellationToken token)
            where TResponse : FileResponse, new()
        {
            // The refresh runs on every call, before the request. If it fails, no request is sent
            // and the caller gets an unsucceeded result.
            var jwt = await HandleUnauthorize().ConfigureAwait(false);
            if (!jwt.OperationSucceeded)
                return TryResult.Unsucceed<TResponse>();

            // Headers come from _tokenService.JWToken, not from jwt.Result, so they reflect
            // whatever token the service holds once the refresh has finished.
            var result = await _httpClientConnectivityServiceService.FetchFileAsync<TRequest, TResponse>(data, url, _tokenService.JWToken.GetServerHeaders(), progress, token)
                .ConfigureAwait(false);

            // Only the success flag of the inner result is passed on; any other content of a
            // failed result is dropped here.
            if (!result.OperationSucceeded)
                return TryResult.Unsucceed<TResponse>();

            // ConfigureAwait(false) on both awaits means this continuation need not resume on the
            // caller's synchronization context.
            return TryResult.Create(true, result.Result);
        }

        public Task<TryResult<TResponse>> TryGetAsync<TResponse>(string url)
            where TResponse : class
        {
            return TryGetAsync<TResponse>(url, CancellationToken.None);
        }

        public async Task<TryResult<TResponse>> TryGetAsync<TResponse>(string url, CancellationToken token) where TResponse : class
        {
            var jwt = await HandleUnauthorize().ConfigureAwait(false);
            if (!jwt.OperationSucceeded)
                return TryResult.Unsucceed<TResponse>();

            // Same refresh-then-send order as the file download, with the cancellation token
            // passed straight to the connectivity service.
            var result = await _httpClientConnectivityServiceService.GetAsync<TResponse>(url, _tokenService.JWToken.GetServerHeaders(), token)
                .ConfigureAwait(false);

            if (!result.OperationSucceeded)
                return TryResult.Unsucceed<TResponse>();

            return TryResult.Create(true, result.Result);
        }

        public Task<TryResult<TResponse>> TryPostAsync<TRequest, TResponse>(TRequest data, string url)
            where TResponse : class
        {
            // Supplies null progress; the three-argument overload then adds
            // CancellationToken.None, so both defaults reach the full overload.
            return TryPostAsync<TRequest, TResponse>(data, url, null);
        }

        public Task<TryResult<TResponse>> TryPostAsync<TRequest, TResponse>(TRequest data, string url, IProgress<ProgressCompleted> progress)
            where TResponse : class
        {
            return TryPostAsync<TRequest, TResponse>(data, url, progress, CancellationToken.None);
        }

        public async Task<TryResult<TResponse>> TryPostAsync<TRequest, TResponse>(TRequest data, string url, IProgress<ProgressCompleted> progress, CancellationToken token)
            where TResponse : class
        {
            var jwt = await HandleUnauthorize().ConfigureAwait(false);
            if (!jwt.OperationSucceeded)
                return TryResult.Unsucceed<TResponse>();

            // The progress reporter may be null here when a shorter overload was used; it is
            // passed on unchanged.
            var result = await _httpClientConnectivityServiceService.PostAsync<TRequest, TResponse>(data, url, _tokenService.JWToken.GetServerHeaders(), progress, token)
                .ConfigureAwait(false);

            if (!result.OperationSucceeded)
                return TryResult.Unsucceed<TResponse>();

            return TryResult.Create(true, result.Result);
        }

        public Task<TryResult<TResponse>> TryPostAsyncWithoutConnectivity<TRequest, TResponse>(TRequest data, string url)
            where TResponse : class
        {
            return TryPostAsyncWithoutConnectivity<TRequest, TResponse>(data, url, null);
        }

        public Task<TryResult<TResponse>> TryPostAsyncWithoutConnectivity<TRequest, TResponse>(TRequest data, string url, IProgress<ProgressCompleted> progress)
            where TResponse : class
        {
            return TryPostAsyncWithoutConnectivity<TRequest, TResponse>(data, url, progress, CancellationToken.None);
        }

        public async Task<TryResult<TResponse>> TryPostAsyncWithoutConnectivity<TRequest, TResponse>(TRequest data, string url, IProgress<ProgressCompleted> progress, CancellationToken token)
            where TResponse : class
        {
            var jwt = await HandleUnauthorize().ConfigureAwait(false);
            if (!jwt.OperationSucceeded)
                return TryResult.Unsucceed<TResponse>();

            // Same flow as TryPostAsync, but the request goes through the rest client service
            // rather than the connectivity service.
            var result = await _restClientService.PostAsync<TRequest, TResponse>(data, url, _tokenService.JWToken.GetServerHeaders(), progress, token)
                .ConfigureAwait(false);

            if (!result.OperationSucceeded)
                return TryResult.Unsucceed<TResponse>();

            return TryResult.Create(true, result.Result);
        }

        public Task<TryResult<string>> TryPostFileAsync(string url, FileDTO fileData)
        {
            return TryPostFileAsync(url, fileData, null);
        }

        public Task<TryResult<string>> TryPostFileAsync(string url, FileDTO fileData, IProgress<ProgressCompleted> progress)
        {
            return TryPostFileAsync(url, fileData, progress, CancellationToken.None);
        }

        public async Task<TryResult<string>> TryPostFileAsync(string url, FileDTO fileData, IProgress<ProgressCompleted> progress, CancellationToken token)
        {
            var jwt = await HandleUnauthorize().ConfigureAwait(false);
            if (!jwt.OperationSucceeded)
                return TryResult.Unsucceed<string>();
            
            // Returns the connectivity service's TryResult directly instead of rebuilding it.
            // Unlike the other methods, whatever a failed upload result carries reaches the caller
            // unchanged.
            return await _httpClientConnectivityServiceService.TryPostFileAsync(url, _tokenService.JWToken.GetServerHeaders(), fileData, progress, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Every full overload calls this first. It always asks the token service to refresh, with
        /// no check here of whether the current token is still valid.
        /// </summary>
        private Task<TryResult<JWToken>> HandleUnauthorize()
        {
            return _tokenService.RefreshToken();
        }
    }
}
