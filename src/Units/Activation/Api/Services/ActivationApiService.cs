/*
 * Packs the activation code and device id into an ActivationData body and posts it through the
 * public REST service. The API result, with its success flag, error key and ActivationResponse, is
 * returned to the caller unchanged.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Activation.Api.Abstractions;
using welbeTra.Core.Units.Activation.DTO;

namespace welbeTra.Core.Units.Activation.Api.Services
{
    internal class ActivationApiService : IActivationApiService
    {
        private readonly IPublicRestApiService _restAttempService;

        public ActivationApiService(IPublicRestApiService restAttempService)
        {
            _restAttempService = restAttempService;
        }

        public Task<TryApiResult<ActivationResponse>> Activation(string activationCode, string deviceId)
        {
            ActivationData parameters = new ActivationData(activationCode, deviceId);
            // The literal 100 is passed as text, together with the activation command name and an
            // empty string.
            return _restAttempService.TryPostAsync<ActivationData, ActivationResponse>(parameters, 100.ToString(), ActivationApiCommand.Activation.Name, "");
        }
    }
}
