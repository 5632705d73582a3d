/*
 * Accepts a raw message string for processing, returning nothing.
 */
namespace welbeTra.Core.Common.Network.WS.Abstractions
{
	public interface IMessageBrokerService
	{
		void ProcessMessage(string message);
	}
}
