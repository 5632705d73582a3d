/*
 * Socket lifecycle states; Disconnected is the zero value and default.
 */
namespace welbeTra.Core.Common.Network.WS.Enums
{
	public enum SocketStatus
	{
		Disconnected,
		Disconnecting,
		Connecting,
		Connected
	}
}
