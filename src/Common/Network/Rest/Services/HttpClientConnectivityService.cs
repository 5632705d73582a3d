/*
 * Wraps a single REST client with a connectivity gate. Each public call first asks the network
 * accessibility service whether there is access. If there is none, it returns a failed result
 * without touching the network. Otherwise it casts the injected REST client to the narrower
 * interface for that operation (file fetch, GET, POST or file upload) and returns that client's
 * result unchanged. Beyond the two injected services no state is shared, so the overloads can be
 * called in any order; they differ only in which headers, progress reporter and cancellation token
 * they pass through.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Common.Models.DTO;
using welbeTra.Core.Common.Network.Rest.Models.File;
using welbeTra.Core.Common.Network.Rest.Models.Progress;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Abstractions;

namespace welbeTra.Core.Common.Network.Rest.Services
{
    internal class HttpClientConnectivityService : IHttpClientConnectivityService
    {
        /// <summary>
        /// The one client object behind every operation. It is cast per call to
        /// IRestFetchFileClientService, IRestGetClientService, IRestPostClientService or
        /// IPostFileClientService, so it must implement whichever of these the caller uses;
        /// otherwise the as cast yields null and the awaited call throws NullReferenceException.
        /// </summary>
        private readonly IRestClientService _restClientService;
        /// <summary>
        /// Its HasAccess property is read at the start of every call rather than cached here, so
        /// the gate is evaluated per request.
        /// </summary>
        private readonly INetworkAccessibilityService _networkAccessibilityService;

        /// <summary>
        /// Stores both dependencies as given. Neither is checked for null here, so a null argument
        /// surfaces only at the first call that uses it.
        /// </summary>
        public HttpClientConnectivityService(IRestClientService restClientService, INetworkAccessibilityService networkAccessibilityService)
        {
            _restClientService = restClientService;
            _networkAccessibilityService = networkAccessibilityService;
        }

        /// <summary>
        /// The connectivity check runs before any download, so no request is started when offline.
        /// The request data and URL go to the file client as they are, and TResponse must derive
        /// from FileResponse and have a parameterless constructor.
        /// </summary>
        public async Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(TRequest data, string url) where TResponse : FileResponse, new()
        {
            // Offline path: returns an unsuccessful result carrying the connection message and
            // HttpStatusCode.NotFound (404). A caller that branches on status therefore sees 404
            // even though no server answered.
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<TResponse>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IRestFetchFileClientService).FetchFileAsync<TRequest, TResponse>(data, url);
            return result;
        }

        /// <summary>
        /// Same gate as the shorter overload, with the headers dictionary handed on to the client
        /// unchanged.
        /// </summary>
        public async Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(TRequest data, string url, Dictionary<string, string> headers) where TResponse : FileResponse, new()
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<TResponse>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IRestFetchFileClientService).FetchFileAsync<TRequest, TResponse>(data, url, headers);
            return result;
        }

        /// <summary>
        /// Adds a download progress reporter of ProgressDownloadBytes. When offline the reporter is
        /// never passed on, so it receives no reports from this call.
        /// </summary>
        public async Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(TRequest data, string url, Dictionary<string, string> headers, IProgress<ProgressDownloadBytes> progress) where TResponse : FileResponse, new()
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<TResponse>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IRestFetchFileClientService).FetchFileAsync<TRequest, TResponse>(data, url, headers, progress);
            return result;
        }

        /// <summary>
        /// The cancellation token only reaches the client; the connectivity check itself does not
        /// look at it. A token that is already cancelled still gets the offline result when there
        /// is no access.
        /// </summary>
        public async Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(TRequest data, string url, Dictionary<string, string> headers, IProgress<ProgressDownloadBytes> progress, CancellationToken token) where TResponse : FileResponse, new()
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<TResponse>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IRestFetchFileClientService).FetchFileAsync<TRequest, TResponse>(data, url, headers, progress, token);
            return result;
        }

        /// <summary>
        /// The GET overloads follow the same pattern through IRestGetClientService. No request body
        /// is involved, only the URL and, in the longer overloads, headers and token.
        /// </summary>
        public async Task<TryHttpResult<TResponse>> GetAsync<TResponse>(string url)
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<TResponse>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IRestGetClientService).GetAsync<TResponse>(url);
            return result;
        }

        public async Task<TryHttpResult<TResponse>> GetAsync<TResponse>(string url, Dictionary<string, string> headers)
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<TResponse>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IRestGetClientService).GetAsync<TResponse>(url, headers);
            return result;
        }

        public async Task<TryHttpResult<TResponse>> GetAsync<TResponse>(string url, Dictionary<string, string> headers, CancellationToken token)
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<TResponse>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IRestGetClientService).GetAsync<TResponse>(url, headers, token);
            return result;
        }

        /// <summary>
        /// POST forwards the request data of type TRequest together with the URL. How that data is
        /// turned into a request body is left to IRestPostClientService.
        /// </summary>
        public async Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(TRequest data, string url)
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<TResponse>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IRestPostClientService).PostAsync<TRequest, TResponse>(data, url);
            return result;
        }

        public async Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(TRequest data, string url, Dictionary<string, string> headers)
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<TResponse>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IRestPostClientService).PostAsync<TRequest, TResponse>(data, url, headers);
            return result;
        }

        /// <summary>
        /// Progress here is reported as ProgressCompleted, unlike the byte-based
        /// ProgressDownloadBytes reporter used by the file download overloads.
        /// </summary>
        public async Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(TRequest data, string url, Dictionary<string, string> headers, IProgress<ProgressCompleted> progress)
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<TResponse>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IRestPostClientService).PostAsync<TRequest, TResponse>(data, url, headers, progress);
            return result;
        }

        public async Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(TRequest data, string url, Dictionary<string, string> headers, IProgress<ProgressCompleted> progress, CancellationToken token)
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<TResponse>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IRestPostClientService).PostAsync<TRequest, TResponse>(data, url, headers, progress, token);
            return result;
        }

        /// <summary>
        /// File upload yields a TryHttpResult&lt;string&gt; rather than a typed TResponse, which is
        /// why the offline result here is built with Unsucceed&lt;string&gt;.
        /// </summary>
        public async Task<TryHttpResult<string>> TryPostFileAsync(string url, Dictionary<string, string> headers, FileDTO fileData)
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<string>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IPostFileClientService).TryPostFileAsync(url, headers, fileData);
            return result;
        }

        public async Task<TryHttpResult<string>> TryPostFileAsync(string url, Dictionary<string, string> headers, FileDTO fileData, IProgress<ProgressCompleted> progress)
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<string>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IPostFileClientService).TryPostFileAsync(url, headers, fileData, progress);
            return result;
        }

        /// <summary>
        /// Fullest upload overload: URL, headers, file data, progress and token pass through to
        /// IPostFileClientService in that order, after the same access check as the others.
        /// </summary>
        public async Task<TryHttpResult<string>> TryPostFileAsync(string url, Dictionary<string, string> headers, FileDTO fileData, IProgress<ProgressCompleted> progress, CancellationToken token)
        {
            if (!_networkAccessibilityService.HasAccess)
                return TryHttpResult.Unsucceed<string>("Please check your Internet conenction", HttpStatusCode.NotFound);

            var result = await (_restClientService as IPostFileClientService).TryPostFileAsync(url, headers, fileData, progress, token);
            return result;
        }
    }
}
