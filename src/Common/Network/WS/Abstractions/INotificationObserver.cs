/*
 * Callback invoked with a ServerResponseData message.
 */
namespace welbeTra.Core.Common.Network.WS.Abstractions
{
	using Rest.Models.Server;
	public interface INotificationObserver
	{
		void MessageReceived(ServerResponseData message);
	}
}
