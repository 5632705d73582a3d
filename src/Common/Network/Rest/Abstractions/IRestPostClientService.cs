/*
 * Internal POST client that takes a request object and a URL. Its overloads add headers, a
 * ProgressCompleted reporter and a cancellation token, in that order. Results are a TryHttpResult
 * of TResponse, and unlike IHttpAuthRestService.TryPostAsync, neither type parameter is
 * constrained.
 */
namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using Common.Models;
	using Models.Progress;

	internal interface IRestPostClientService
	{
		Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(
			TRequest data,
			string url,
			Dictionary<string, string> headers,
			IProgress<ProgressCompleted> progress,
			CancellationToken token);
		Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(
			TRequest data,
			string url,
			Dictionary<string, string> headers,
			IProgress<ProgressCompleted> progress);
		Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(
			TRequest data,
			string url,
			Dictionary<string, string> headers);
		Task<TryHttpResult<TResponse>> PostAsync<TRequest, TResponse>(
			TRequest data,
			string url);
	}
}
