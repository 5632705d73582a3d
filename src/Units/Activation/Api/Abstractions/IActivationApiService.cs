/*
 * Contract for the network call that sends an activation code and device id and returns the
 * activation response.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Activation.DTO;

namespace welbeTra.Core.Units.Activation.Api.Abstractions
{
    public interface IActivationApiService
    {
        Task<TryApiResult<ActivationResponse>> Activation(string activationCode, string deviceId);
    }
}
