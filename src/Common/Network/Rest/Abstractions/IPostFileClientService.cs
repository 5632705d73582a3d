/*
 * Internal upload client that posts a FileDTO to a URL with caller-supplied headers and returns a
 * TryHttpResult of string. Its three overloads drop the token and then the progress reporter.
 * Headers are passed explicitly here, whereas IHttpAuthRestService.TryPostFileAsync takes none.
 */
namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;
	using Common.Models;
	using Models.File;
	using Models.Progress;

	internal interface IPostFileClientService
	{
		Task<TryHttpResult<string>> TryPostFileAsync(
			string url,
			Dictionary<string, string> headers,
			FileDTO fileData,
			IProgress<ProgressCompleted> progress,
			CancellationToken token);
		Task<TryHttpResult<string>> TryPostFileAsync(
			string url,
			Dictionary<string, string> headers,
			FileDTO fileData,
			IProgress<ProgressCompleted> progress);
		Task<TryHttpResult<string>> TryPostFileAsync(
			string url,
			Dictionary<string, string> headers,
			FileDTO fileData);
	}
}
