/*
 * API call sending an activation code and device id, yielding ActivationResponse in a
 * TryApiResult.
 */
namespace welbeTra.Core.Units.Activation.Api.Abstractions
{
	using System.Threading.Tasks;
	using Common.Models;
	using DTO;

	public interface IActivationApiService
	{
		Task<TryApiResult<ActivationResponse>> Activation(string activationCode, string deviceId);
	}        
}
