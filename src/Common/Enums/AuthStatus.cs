/*
 * Authorization outcomes, including disconnected and expired-device states, with explicit values.
 */
namespace welbeTra.Core.Common.Enums
{
	public enum AuthStatus
	{
		Authorized = 0,
		Unauthorized = 1,
		Disconnected = 2,
		DeviceExpired = 3
	}
}
