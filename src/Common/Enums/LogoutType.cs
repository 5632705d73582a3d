/*
 * Reasons for a forced logout; IResponseHandlerService.CheckUnauthorizedResponse returns one.
 */
namespace welbeTra.Core.Common.Enums
{
	public enum LogoutType
	{
		InvalidActivation,
		InvalidCredentials
	}
}
