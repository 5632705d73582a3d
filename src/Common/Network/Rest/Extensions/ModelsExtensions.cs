/*
 * Treats a server message as a reply to an earlier request only when its OriginUuid, which is read
 * from message_id, is non-empty.
 */
using welbeTra.Core.Common.Network.Rest.Models.Server;

namespace welbeTra.Core.Common.Network.Rest.Extensions
{
    public static class ModelsExtensions
    {
        public static bool IsResponse(this ServerResponseData message)
        {
            return !string.IsNullOrEmpty(message.OriginUuid);
        }
    }
}
