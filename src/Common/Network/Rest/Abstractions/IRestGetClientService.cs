/*
 * Internal GET client with overloads that add headers and then a cancellation token. Results come
 * back as a TryHttpResult of the requested type, which is unconstrained here, unlike
 * IHttpAuthRestService's class constraint.
 */
namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using Common.Models;

	internal interface IRestGetClientService
	{
		Task<TryHttpResult<TResponse>> GetAsync<TResponse>(
			string url,
			Dictionary<string, string> headers,
			CancellationToken token);
		Task<TryHttpResult<TResponse>> GetAsync<TResponse>(
			string url,
			Dictionary<string, string> headers);
		Task<TryHttpResult<TResponse>> GetAsync<TResponse>(
			string url);
	}
}
