using System.Threading.Tasks;
using WebSocketSharp;

namespace welbeTra.Core.Common.Network.WS.Extensions
{
    /// <summary>
    /// Awaitable forms of the socket's calls. They run the blocking calls on the thread pool,
    /// because the socket's own async methods rely on delegate BeginInvoke, which .NET does not
    /// support. Connect and close take other names, because the socket's parameterless
    /// ConnectAsync and CloseAsync would hide extensions of the same name.
    /// </summary>
    internal static class WebSocketExtensions
    {
        /// <summary>
        /// Completes once the socket has opened, or has reported an error or closed instead; true
        /// when it is open.
        /// </summary>
        public static Task<bool> ConnectTaskAsync(this WebSocket webSocket)
        {
            return Task.Run(() =>
            {
                webSocket.Connect();
                return webSocket.ReadyState == WebSocketState.Open;
            });
        }

        /// <summary>
        /// A failed send closes the socket, so it counts as sent while the socket stays open. The
        /// socket throws when it is not open.
        /// </summary>
        public static Task<bool> SendAsync(this WebSocket webSocket, string message)
        {
            return Task.Run(() =>
            {
                webSocket.Send(message);
                return webSocket.ReadyState == WebSocketState.Open;
            });
        }

        /// <summary>
        /// Completes once the socket is closed.
        /// </summary>
        public static Task CloseTaskAsync(this WebSocket webSocket)
        {
            return Task.Run(() => webSocket.Close());
        }
    }
}
