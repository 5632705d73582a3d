/*
 * Sends authenticated POST requests to the private REST endpoint. Each request is wrapped by
 * ServerRequestsFactory with a type, command and API version, and carries headers built from the
 * current timeless token. The first overload returns only the response status, and the second
 * converts the response's data into TResponse. Both report a transport or conversion failure, or a
 * response rejected by the response handler, as an unsucceeded result instead of throwing.
 */
using System;
using System.Threading.Tasks;

using Newtonsoft.Json.Linq;

using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Common.Network.Rest.Extensions;
using welbeTra.Core.Common.Network.Rest.Factories;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Settings;

namespace welbeTra.Core.Common.Network.Rest.RestApi.Services
{
    internal class AuthRestApiService : IAuthRestApiService
    {
        private readonly IRestClientService _restClientService;
        private readonly IResponseHandlerService _responseHandler;
        private readonly ITimelessTokenService _timelessTokenService;

        public AuthRestApiService(IRestClientService restClientService,
                                  IResponseHandlerService responseHandler,
                                  ITimelessTokenService timelessTokenService)

        {
            _restClientService = restClientService;
            _responseHandler = responseHandler;
            _timelessTokenService = timelessTokenService;
        }

        /// <summary>
        /// Default version, used whenever a caller passes a null or empty apiVersion.
        /// </summary>
        public string ApiVersion => "1";

        public async Task<TryApiResult<ResponseStatus>> TryPostAsync<TRequest>(TRequest request, string type, string command, string apiVersion = "")
        {
            // For example, apiVersion "" becomes "1", while "2" is sent as given.
            ServerRequest requestData = ServerRequestsFactory.CreateServerRestRequest(type, string.IsNullOrEmpty(apiVersion) ? ApiVersion : apiVersion, command, request);

            // The token is read on every call, so a token set later through ITimelessTokenService
            // applies to the next request.
            TryHttpResult<ServerResponse> result = await _restClientService.PostAsync<ServerRequest, ServerResponse>(requestData, SettingUriData.PrivateRestUri,
                ServerHeaderExtensions.GetServerHeaders(_timelessTokenService.TimelessToken)).ConfigureAwait(false);

            // Connection or conversion failure; the error key names this service, the type and the
            // command, so failures can be told apart.
            if (!result.OperationSucceeded)
                return TryApiResult.Unsucceed<ResponseStatus>($"{TypeHelpers.TypeDescription<AuthRestApiService>('|')}|failed_connection_or_data_convert_for_{type}_{command}");

            ServerResponse serverResult = result.Result;

            string message = serverResult.Status.Message;

            bool check;

            // Only the response handler decides success, not the HTTP outcome alone.
            check = _responseHandler.CheckResponse(serverResult);

            if (check)
                return TryApiResult.Create(true, serverResult.Status.GetStatusCodeErrorPart, message);

            // A rejected response yields this fixed key, and the server message is dropped here.
            return TryApiResult.Unsucceed<ResponseStatus>("internet_or_server_error");
        }

        public async Task<TryApiResult<TResponse>> TryPostAsync<TRequest, TResponse>(TRequest request, string type, string command, string apiVersion = "") where TResponse : class
        {
            ServerRequest requestData = ServerRequestsFactory.CreateServerRestRequest(type, string.IsNullOrEmpty(apiVersion) ? ApiVersion : apiVersion, command, request);

            TryHttpResult<ServerResponseData> result = await _restClientService.PostAsync<ServerRequest, ServerResponseData>(requestData, SettingUriData.PrivateRestUri,
                ServerHeaderExtensions.GetServerHeaders(_timelessTokenService.TimelessToken)).ConfigureAwait(false);

            if (!result.OperationSucceeded)
                return TryApiResult.Unsucceed<TResponse>("internet_or_server_error");

            ServerResponseData serverResult = result.Result;

            string message = serverResult.Status.Message;

            bool check;

            check = _responseHandler.CheckResponse(serverResult);

            // Data is cast to JToken, so it must arrive as a parsed JSON token; ToObject then maps
            // it onto TResponse.
            if (check)
                return TryApiResult.Create(true, ((JToken)serverResult.Data).ToObject<TResponse>(), message);

            // Unlike the status-only overload, a rejected response passes the server's own message
            // through as the error.
            return TryApiResult.Unsucceed<TResponse>(message);
        }
    }
}
