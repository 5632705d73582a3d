/*
 * Declares the authenticated HTTP surface used by the rest of the app: GET, POST, file download
 * and file upload. Each call returns a TryResult. Each operation comes as overloads that drop
 * first the cancellation token and then the progress reporter, so callers pass only what they
 * need. No header dictionary is taken here, unlike the internal Rest client interfaces that accept
 * one.
 */
namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using Common.Models;
	using Common.Models.DTO;
	using Models.File;
	using Models.Progress;

	public interface IHttpAuthRestService
	{
		/// <summary>
		/// The class constraint limits TResponse to reference types.
		/// </summary>
		Task<TryResult<TResponse>> TryGetAsync<TResponse>(string url, CancellationToken token) where TResponse : class;
		Task<TryResult<TResponse>> TryGetAsync<TResponse>(string url) where TResponse : class;

		Task<TryResult<TResponse>> TryPostAsync<TRequest, TResponse>(TRequest data, string url, IProgress<ProgressCompleted> progress, CancellationToken token)
			where TResponse : class;
		Task<TryResult<TResponse>> TryPostAsync<TRequest, TResponse>(TRequest data, string url, IProgress<ProgressCompleted> progress)
			where TResponse : class;
		Task<TryResult<TResponse>> TryPostAsync<TRequest, TResponse>(TRequest data, string url)
			where TResponse : class;

		Task<TryResult<TResponse>> TryPostAsyncWithoutConnectivity<TRequest, TResponse>(TRequest data, string url)
			where TResponse : class;
		Task<TryResult<TResponse>> TryPostAsyncWithoutConnectivity<TRequest, TResponse>(TRequest data, string url, IProgress<ProgressCompleted> progress)
			where TResponse : class;
		Task<TryResult<TResponse>> TryPostAsyncWithoutConnectivity<TRequest, TResponse>(TRequest data, string url, IProgress<ProgressCompleted> progress, CancellationToken token)
			where TResponse : class;

		/// <summary>
		/// TResponse must derive from FileResponse and have a parameterless constructor, which lets
		/// an implementation create the result object itself. Progress here is counted in bytes
		/// through ProgressDownloadBytes rather than ProgressCompleted.
		/// </summary>
		Task<TryResult<TResponse>> TryFetchFileAsync<TRequest, TResponse>(
			TRequest request, string url, IProgress<ProgressDownloadBytes> progress, CancellationToken token)
			where TResponse : FileResponse, new();
		Task<TryResult<TResponse>> TryFetchFileAsync<TRequest, TResponse>(
			TRequest request, string url, IProgress<ProgressDownloadBytes> progress)
			where TResponse : FileResponse, new();
		Task<TryResult<TResponse>> TryFetchFileAsync<TRequest, TResponse>(
			TRequest request, string url)
			where TResponse : FileResponse, new();

		/// <summary>
		/// Uploads yield a TryResult of string rather than a generic response type.
		/// </summary>
		Task<TryResult<string>> TryPostFileAsync(string url, FileDTO fileData,
			IProgress<ProgressCompleted> progress, CancellationToken token);
		Task<TryResult<string>> TryPostFileAsync(string url, FileDTO fileData,
			IProgress<ProgressCompleted> progress);
		Task<TryResult<string>> TryPostFileAsync(string url, FileDTO fileData);
	}
}
