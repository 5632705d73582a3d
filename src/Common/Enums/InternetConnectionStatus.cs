/*
 * Two connectivity states; the zero value, and so the default, is InternetConnected.
 */
namespace welbeTra.Core.Common.Enums
{
	public enum InternetConnectionStatus
	{
		InternetConnected = 0,
		Disconnected = 1
	}
}
