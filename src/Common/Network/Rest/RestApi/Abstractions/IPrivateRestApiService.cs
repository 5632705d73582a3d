/*
 * Extends IRestApiService with post variants whose results are TryOfflineApiResult instead of
 * TryApiResult. These variants accept either a request type implementing IOfflineObject or a raw
 * ServerRequest command. A WithoutConnectivity variant keeps the plain TryApiResult shape. Each
 * typed method addresses the server by type and command strings, with apiVersion defaulting to an
 * empty string.
 */
namespace welbeTra.Core.Common.Network.Rest.RestApi.Abstractions
{
	using System.Threading.Tasks;
	using Common.Models;
	using Enums;
	using Models.Server;
	using Units.OfflineData.Models;

	public interface IPrivateRestApiService : IRestApiService
	{
		Task<TryOfflineApiResult<ServerStatus>>
			TryPostAsyncOfflineCommand(
				ServerRequest request);
		Task<TryApiResult<TResponse>>
			TryPostAsyncWithoutConnectivity<TRequest, TResponse>(
				TRequest request,
				string type,
				string command,
				string apiVersion = "") 
			where TResponse : class;
		Task<TryOfflineApiResult<ResponseStatus>>
			TryPostAsyncWithOffline<TRequest>(
				TRequest request,
				string type,
				string command,
				string apiVersion = "")
			where TRequest : IOfflineObject;
		Task<TryOfflineApiResult<TResponse>>
			TryPostAsyncWithOffline<TRequest, TResponse>(
				TRequest request,
				string type,
				string command,
				string apiVersion = ""
			)
			where TRequest : IOfflineObject
			where TResponse : class;
	}
}
