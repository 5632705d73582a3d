/*
 * Outcome categories for an API call: success, server-side error, or exception.
 */
namespace welbeTra.Core.Common.Network.Rest.Enums
{
	public enum ApiResult
	{
		Success = 0,
		ServerError = 1,
		Exception = 2
	}
}
