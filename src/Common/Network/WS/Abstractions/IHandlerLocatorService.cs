/*
 * Internal registry that maps command strings to socket handlers and resolves a handler by
 * command.
 */
namespace welbeTra.Core.Common.Network.WS.Abstractions
{
	using Handlers;

	internal interface IHandlerLocatorService
	{
		BaseSocketHandler Resolve(string command);
		void RegisterHandler<THandler>(string command, THandler handler)
			where THandler : BaseSocketHandler;
	}
}
