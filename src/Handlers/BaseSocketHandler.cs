using System.Threading.Tasks;
using welbeTra.Core.Common.Network.Rest.Models.Server;

namespace welbeTra.Core.Handlers
{
    /// <summary>
    /// Handles one command the server pushes over the socket.
    /// </summary>
    internal abstract class BaseSocketHandler
    {
        public abstract Task HandleMessageAsync(ServerResponseData messageData);
    }
}
