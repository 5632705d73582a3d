/*
 * Each call wraps the caller's payload in a server request envelope (type, API version, command,
 * payload), posts it to the private REST address through the authenticated HTTP service, and turns
 * the outcome into a result object. If the transport fails, the caller gets a failure result. If a
 * response arrives, the notification hub is told first; then the response handler decides whether
 * the status is acceptable, and an Unauthorized status makes the hub auto logout with a type the
 * handler picks. The offline variants queue the built request when the transport fails.
 * TryPostAsyncOfflineCommand posts such a stored request again as it is.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Settings;
using welbeTra.Core.Common.Network.Rest.Factories;
using welbeTra.Core.Common.Network.Rest.Models;
using welbeTra.Core.Units.OfflineData.Models;
using welbeTra.Core.Units.OfflineData.Abstractions;
using welbeTra.Core.Common.Abstractions;


namespace welbeTra.Core.Common.Network.Rest.RestApi.Services
{
    /// <summary>
    /// The only state is the four injected collaborators, all readonly, so one instance can serve
    /// concurrent calls as far as this class is concerned.
    /// </summary>
    internal class PrivateRestApiService : IPrivateRestApiService
    {
        readonly IHttpAuthRestService _restClientService;
        readonly IResponseHandlerService _responseHandler;
        readonly IOfflineCommandsOperationService _offlineCommandsOperationService;
        readonly IInternalNotificationHubService _notificationHubService;

        public PrivateRestApiService (IHttpAuthRestService restClientService,
                                     IResponseHandlerService responseHandler, 
                                     IOfflineCommandsOperationService offlineCommandsOperationService,
                                     IInternalNotificationHubService notificationHubService)
        {
            _restClientService = restClientService;
            _responseHandler = responseHandler;
            _offlineCommandsOperationService = offlineCommandsOperationService;
            _notificationHubService = notificationHubService;
        }

        /// <summary>
        /// Used whenever a caller passes a null or empty apiVersion. For example, apiVersion ""
        /// sends version "1", while apiVersion "2" sends "2".
        /// </summary>
        public string ApiVersion
        {
            get
            {
                return "1";
            }
        }

        /// <summary>
        /// Returns only the status, not a payload. On success the result holds the status code's
        /// error part and the server message. A transport failure gives the fixed key
        /// "internet_or_server_error" instead of a server message.
        /// </summary>
        public async Task<TryApiResult<ResponseStatus>> TryPostAsync<TRequest>(TRequest request, string type, string command, string apiVersion = "")
        {
            var serverRequest = ServerRequestsFactory.CreateServerRestRequest(type, string.IsNullOrEmpty(apiVersion) ? ApiVersion : apiVersion, command, request);

            var restResult = await _restClientService.TryPostAsync<ServerRequest, ServerResponse>(serverRequest, SettingUriData.PrivateRestUri).ConfigureAwait(false);

            if (!restResult.OperationSucceeded)
                return TryApiResult.Unsucceed<ResponseStatus>("internet_or_server_error");

            // Runs before the response content is checked, so a response the handler rejects still
            // counts as having reached the server.
            _notificationHubService.SuccessfullRestResponse();

            // Code and message are read before the check because both are needed on the rejection
            // path as well as the success path.
            var serverCode = restResult.Result.Status.GetStatusCodeErrorPart;
            var message = restResult.Result.Status.Message;

            if (!_responseHandler.CheckResponse(restResult.Result))
            {
                // Only Unauthorized leads to a logout. Any other rejected status just returns the
                // server message as a failure.
                if (serverCode == ResponseStatus.Unauthorized)
                {
                    _notificationHubService.AutoLogout(_responseHandler.CheckUnauthorizedResponse(restResult.Result.Status));
                }

                return TryApiResult.Unsucceed<ResponseStatus>(message);
            }

            return TryApiResult.Create<ResponseStatus>(true, restResult.Result.Status.GetStatusCodeErrorPart, message);
        }

        /// <summary>
        /// Same flow as the status-only overload, but the response includes a data section that is
        /// converted into TResponse on success.
        /// </summary>
        public async Task<TryApiResult<TResponse>> TryPostAsync<TRequest, TResponse>(TRequest request, string type, string command, string apiVersion = "") where TResponse : class
        {
            var serverRequest = ServerRequestsFactory.CreateServerRestRequest(type, string.IsNullOrEmpty(apiVersion) ? ApiVersion : apiVersion, command, request);

            var restResult = await _restClientService.TryPostAsync<ServerRequest, ServerResponseData>(serverRequest, SettingUriData.PrivateRestUri).ConfigureAwait(false);

            if (!restResult.OperationSucceeded)
                return TryApiResult.Unsucceed<TResponse>("internet_or_server_error");

            _notificationHubService.SuccessfullRestResponse();

            var serverCode = restResult.Result.Status.GetStatusCodeErrorPart;
            var message = restResult.Result.Status.Message;

            if (!_responseHandler.CheckResponse(restResult.Result))
            {
                if (serverCode == ResponseStatus.Unauthorized)
                {
                    _notificationHubService.AutoLogout(_responseHandler.CheckUnauthorizedResponse(restResult.Result.Status));
                }

                return TryApiResult.Unsucceed<TResponse>(message);
            }

            // Data is cast to JToken, so it must hold a JSON token. Any other runtime type throws
            // InvalidCastException here instead of producing a failure result.
            return TryApiResult.Create<TResponse>(true, ((JToken)restResult.Result.Data).ToObject<TResponse>(), message);
        }

        /// <summary>
        /// Identical to the generic TryPostAsync except that it uses the transport's
        /// WithoutConnectivity post. Nothing is queued when that post fails.
        /// </summary>
        public async Task<TryApiResult<TResponse>> TryPostAsyncWithoutConnectivity<TRequest, TResponse>(TRequest request, string type, string command, string apiVersion = "") where TResponse : class
        {
            var serverRequest = ServerRequestsFactory.CreateServerRestRequest(type, string.IsNullOrEmpty(apiVersion) ? ApiVersion : apiVersion, command, request);

            var restResult = await _restClientService.TryPostAsyncWithoutConnectivity<ServerRequest, ServerResponseData>(serverRequest, SettingUriData.PrivateRestUri).ConfigureAwait(false);

            if (!restResult.OperationSucceeded)
                return TryApiResult.Unsucceed<TResponse>("internet_or_server_error");

            _notificationHubService.SuccessfullRestResponse();

            var serverCode = restResult.Result.Status.GetStatusCodeErrorPart;
            var message = restResult.Result.Status.Message;

            if (!_responseHandler.CheckResponse(restResult.Result))
            {
                if (serverCode == ResponseStatus.Unauthorized)
                {
                    _notificationHubService.AutoLogout(_responseHandler.CheckUnauthorizedResponse(restResult.Result.Status));
                }

                return TryApiResult.Unsucceed<TResponse>(message);
            }

            return TryApiResult.Create<TResponse>(true, ((JToken)restResult.Result.Data).ToObject<TResponse>(), message);
        }

        /// <summary>
        /// TRequest must be an IOfflineObject because its Id goes into the envelope, so a queued
        /// command keeps the identity of the object it came from.
        /// </summary>
        public async Task<TryOfflineApiResult<ResponseStatus>> TryPostAsyncWithOffline<TRequest>(TRequest request, string type, string command, string apiVersion = "") where TRequest: IOfflineObject
        {
            var serverRequest = ServerRequestsFactory.CreateServerRestRequest(type, string.IsNullOrEmpty(apiVersion) ? ApiVersion : apiVersion, command, request, request.Id);

            var restResult = await _restClientService.TryPostAsync<ServerRequest, ServerResponse>(serverRequest, SettingUriData.PrivateRestUri).ConfigureAwait(false);

            if (!restResult.OperationSucceeded)
            {
                // The exact envelope that was built here is stored, so a later replay through
                // TryPostAsyncOfflineCommand sends the same type, version, command and Id. This
                // await has no ConfigureAwait(false), so it resumes on the captured context. The
                // result uses ApiResult.Exception with an empty message, which lets callers tell a
                // queued command apart from a server rejection.
                await _offlineCommandsOperationService.AddOfflineCommand(serverRequest);
                return TryOfflineApiResult.Unsucceed<ResponseStatus>(ApiResult.Exception, "");
            }

            _notificationHubService.SuccessfullRestResponse();

            var message = restResult.Result.Status.Message;

            if (!_responseHandler.CheckResponse(restResult.Result))
            {
                if (restResult.Result.Status.GetStatusCodeErrorPart == ResponseStatus.Unauthorized)
                {
                    var logoutType = _responseHandler.CheckUnauthorizedResponse(restResult.Result.Status);

                    _notificationHubService.AutoLogout(logoutType);
                    // Both rejection branches return the same ServerError result. The logout is
                    // the only difference.
                    return TryOfflineApiResult.Unsucceed<ResponseStatus>(ApiResult.ServerError, message);

                }

                return TryOfflineApiResult.Unsucceed<ResponseStatus>(ApiResult.ServerError, message);
            }

            // Success carries only the status code's error part, not the server message.
            return TryOfflineApiResult.Success<ResponseStatus>(restResult.Result.Status.GetStatusCodeErrorPart);
        }

        /// <summary>
        /// Combines the offline queueing of the overload above with the payload conversion of the
        /// generic TryPostAsync. The same JToken cast rule applies to Data.
        /// </summary>
        public async Task<TryOfflineApiResult<TResponse>> TryPostAsyncWithOffline<TRequest, TResponse>(TRequest request, string type, string command, string apiVersion = "") where TRequest : IOfflineObject where TResponse : class
        {
            var serverRequest = ServerRequestsFactory.CreateServerRestRequest(type, string.IsNullOrEmpty(apiVersion) ? ApiVersion : apiVersion, command, request, request.Id);

            var restResult = await _restClientService.TryPostAsync<ServerRequest, ServerResponseData>(serverRequest, SettingUriData.PrivateRestUri).ConfigureAwait(false);

            if (!restResult.OperationSucceeded)
            {
                // The request is queued only when the transport itself fails, never when the
                // server rejects it, so rejected commands are not replayed.
                await _offlineCommandsOperationService.AddOfflineCommand(serverRequest);
                return TryOfflineApiResult.Unsucceed<TResponse>(ApiResult.Exception, "");
            }

            _notificationHubService.SuccessfullRestResponse();

            var message = restResult.Result.Status.Message;

            if (!_responseHandler.CheckResponse(restResult.Result))
            {
                if (restResult.Result.Status.GetStatusCodeErrorPart == ResponseStatus.Unauthorized)
                {
                    var logoutType = _responseHandler.CheckUnauthorizedResponse(restResult.Result.Status);

                    _notificationHubService.AutoLogout(logoutType);
                    return TryOfflineApiResult.Unsucceed<TResponse>(ApiResult.ServerError, message);

                }

                return TryOfflineApiResult.Unsucceed<TResponse>(ApiResult.ServerError, message);
            }

            return TryOfflineApiResult.Success<TResponse>(((JToken)restResult.Result.Data).ToObject<TResponse>());
        }

        /// <summary>
        /// Sends an already-built envelope without going through the factory, and does not queue it
        /// again on failure. Unlike the other methods, it never triggers a logout, even on an
        /// Unauthorized status.
        /// </summary>
        public async Task<TryOfflineApiResult<ServerStatus>> TryPostAsyncOfflineCommand(ServerRequest request)
        {
            var restResult = await _restClientService.TryPostAsync<ServerRequest, ServerResponse>(request, SettingUriData.PrivateRestUri).ConfigureAwait(false);

            if (!restResult.OperationSucceeded)
            {
                return TryOfflineApiResult.Unsucceed<ServerStatus>(ApiResult.Exception, "");
            }

            _notificationHubService.SuccessfullRestResponse();

            if (!_responseHandler.CheckResponse(restResult.Result))
            {
                // A rejection still returns the full ServerStatus, built with true and
                // ApiResult.ServerError, so whoever replays queued commands can inspect the
                // server's code and message.
                return TryOfflineApiResult.Create<ServerStatus>(true, restResult.Result.Status, ApiResult.ServerError);
            }

            return TryOfflineApiResult.Success<ServerStatus>(restResult.Result.Status);
        }
    }
}
