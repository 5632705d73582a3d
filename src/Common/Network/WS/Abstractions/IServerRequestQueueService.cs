/*
 * Awaits the response to a server request; the timeout defaults to default(TimeSpan), which is
 * zero.
 */
namespace welbeTra.Core.Common.Network.WS.Abstractions
{
	using System;
	using System.Threading.Tasks;
	using Rest.Models.Server;

	public interface IServerRequestQueueService
	{
		Task<ServerResponseData> GetResponseAsync(ServerRequest serverRequest, TimeSpan timeOut = default(TimeSpan));
	}
}
