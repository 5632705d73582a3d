/*
 * Sends requests to SettingUriData.PublicRestUri and turns the replies into TryApiResult values.
 * Each call wraps the payload in a ServerRequest with the given type and command, posts it through
 * IRestClientService, and passes the reply to IResponseHandlerService.CheckResponse. A transport
 * failure gives the internet_or_server_error key, and a reply the handler rejects gives the
 * server's status message. Otherwise one overload returns the status code and the other converts
 * the data field to TResponse.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Common.Network.Rest.Factories;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Common.Network.Rest.RestApi.Services
{
    internal class PublicRestApiService : IPublicRestApiService
    {
        readonly IRestClientService _restClientService;
        readonly IResponseHandlerService _responseHandler;

        public PublicRestApiService(IRestClientService restClientService, IResponseHandlerService responseHandler)
        {
            _restClientService = restClientService;
            _responseHandler = responseHandler;
        }

        /// <summary>
        /// Version sent whenever a caller passes a null or empty apiVersion.
        /// </summary>
        public string ApiVersion { get { return "1"; } }

        /// <summary>
        /// Try Server API Send Async
        /// </summary>
        public async Task<TryApiResult<ResponseStatus>> TryPostAsync<TRequest>(TRequest request, string type,
            string command, string apiVersion = "")
        {
            // An apiVersion of null or "" falls back to ApiVersion, so a call without it sends
            // version 1.
            var serverRequest = ServerRequestsFactory.CreateServerRestRequest(type,
                string.IsNullOrEmpty(apiVersion) ? ApiVersion : apiVersion, command, request);

            // Read as ServerResponse because this overload only uses the status.
            // ConfigureAwait(false) lets the rest of the method run off the caller's context.
            var restClientContent = await _restClientService.PostAsync<ServerRequest, ServerResponse>(serverRequest,
                SettingUriData.PublicRestUri).ConfigureAwait(false);

            // Check Http Result
            if (!restClientContent.OperationSucceeded)
                return TryApiResult.Unsucceed<ResponseStatus>("internet_or_server_error");

            // Read once and used for both the rejected result and the successful one. The
            // ServerStatus getter turns an empty message into internet_or_server_error.
            var message = restClientContent.Result.Status.Message;
            // The handler decides whether the reply can be used. False returns Unsucceed with the
            // server message instead of the status code.
            var opened = _responseHandler.CheckResponse(restClientContent.Result);
            if (!opened)
                return TryApiResult.Unsucceed<ResponseStatus>(message);

            // OperationSucceeded is always true at this point, because false returned earlier. The
            // value is the ResponseStatus from GetStatusCodeErrorPart.
            return TryApiResult.Create(restClientContent.OperationSucceeded,
                restClientContent.Result.Status.GetStatusCodeErrorPart, message);
        }

        /// <summary>
        /// Same flow as the status-only overload, but the result value is the reply's data field
        /// mapped to TResponse; the class constraint allows only reference types.
        /// </summary>
        public async Task<TryApiResult<TResponse>> TryPostAsync<TRequest, TResponse>(TRequest request, string type,
            string command, string apiVersion = "")
            where TResponse : class
        {
            var serverRequest = ServerRequestsFactory.CreateServerRestRequest(type,
                string.IsNullOrEmpty(apiVersion) ? ApiVersion : apiVersion, command, request);

            // Read as ServerResponseData, so the data field is kept as a JObject for the
            // conversion below.
            var restClientContent = await _restClientService.PostAsync<ServerRequest, ServerResponseData>(serverRequest,
                SettingUriData.PublicRestUri).ConfigureAwait(false);

            // Check Http Result 
            if (!restClientContent.OperationSucceeded)
                return TryApiResult.Unsucceed<TResponse>("internet_or_server_error");

            var message = restClientContent.Result.Status.Message;
            var opened = _responseHandler.CheckResponse(restClientContent.Result);
            if (!opened)
                return TryApiResult.Unsucceed<TResponse>(message);
            
            // JToken.ToObject maps the JObject onto TResponse with Json.NET's default settings, so
            // members the data object lacks keep their default values.
            return TryApiResult.Create(restClientContent.OperationSucceeded,
                ((JToken)restClientContent.Result.Data).ToObject<TResponse>(), message);
        }
    }
}
