/*
 * Internal checks on server responses; unauthorized statuses map to a LogoutType value.
 */
namespace welbeTra.Core.Common.Network.Rest.Abstractions
{
	using Common.Enums;
	using Models.Server;

	internal interface IResponseHandlerService
	{
		bool CheckResponse(ServerResponse response);
		LogoutType CheckUnauthorizedResponse(ServerStatus status);
	}
}
