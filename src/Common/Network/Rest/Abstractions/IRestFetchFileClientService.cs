/*
 * Internal download client that sends a request object to a URL and yields a typed FileResponse
 * inside a TryHttpResult. Its four overloads step down from headers, progress and token to just
 * data and URL, so the smallest form takes no headers. TResponse needs a parameterless constructor
 * so an implementation can instantiate it.
 */
namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using Common.Models;
	using Common.Models.DTO;
	using Models.Progress;

	internal interface IRestFetchFileClientService
	{
		Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(
			TRequest data,
			string url,
			Dictionary<string, string> headers,
			IProgress<ProgressDownloadBytes> progress,
			CancellationToken token)
			where TResponse : FileResponse, new();
		Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(
			TRequest data,
			string url,
			Dictionary<string, string> headers,
			IProgress<ProgressDownloadBytes> progress)
			where TResponse : FileResponse, new();
		Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(
			TRequest data,
			string url,
			Dictionary<string, string> headers)
			where TResponse : FileResponse, new();
		Task<TryHttpResult<TResponse>> FetchFileAsync<TRequest, TResponse>(
			TRequest data,
			string url)
			where TResponse : FileResponse, new();
	}
}
