/*
 * Accepts a new socket status and exposes the current SocketStatus and a HasAccess flag.
 */
using welbeTra.Core.Common.Network.WS.Enums;

namespace welbeTra.Core.Common.Abstractions
{
    public interface INetworkAccessibilityService
    {
        void ChangeNetworkStatus(SocketStatus status);

        SocketStatus SocketStatus { get; } 

        bool HasAccess { get; }
    }
}
