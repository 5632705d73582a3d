/*
 * Same request-to-response shape as IServerRequestQueueService, but here the timeout is required.
 */
namespace welbeTra.Core.Common.Network.WS.Abstractions
{
	using System;
	using System.Threading.Tasks;
	using Rest.Models.Server;

	internal interface ISynchronizationWorkerService
	{
		Task<ServerResponseData> GetResponseAsync(ServerRequest request, TimeSpan requestTimeout);
	}
}
