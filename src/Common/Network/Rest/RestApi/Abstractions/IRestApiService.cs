/*
 * Posts a request addressed by type and command strings, returning either a typed response or only
 * a ResponseStatus. apiVersion defaults to an empty string, and ApiVersion exposes the service's
 * own value.
 */
namespace welbeTra.Core.Common.Network.Rest.RestApi.Abstractions
{
	using System.Threading.Tasks;
	using Common.Models;
	using Enums;

	public interface IRestApiService
	{
		Task<TryApiResult<TResponse>> TryPostAsync<TRequest, TResponse>(
			TRequest request,
			string type,
			string command,
			string apiVersion = "")
			where TResponse : class;
		Task<TryApiResult<ResponseStatus>> TryPostAsync<TRequest>(
			TRequest request,
			string type,
			string command,
			string apiVersion = "");

		string ApiVersion { get; }
	}
}
