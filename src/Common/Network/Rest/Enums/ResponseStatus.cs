/*
 * Statuses mostly equal to HTTP codes, plus Offline at -1 and Unsucced at 999.
 */
namespace welbeTra.Core.Common.Network.Rest.Enums
{
	public enum ResponseStatus
	{
		Offline = -1,
		Success = 200,
		Unauthorized = 401,
		BadRequest = 400,
		InternalServerError = 500,
		Unsucced = 999
	}
}
