/*
 * Builds ServerRequest envelopes. It passes the arguments straight to the constructor, which
 * creates a new message id when guid is null.
 */
using welbeTra.Core.Common.Network.Rest.Models.Server;

namespace welbeTra.Core.Common.Network.Rest.Factories
{
    public class ServerRequestsFactory
    {
        public static ServerRequest CreateServerRestRequest(string type, string apiVersion, string command, object data, string guid = null)
        {
            var request = new ServerRequest(type, apiVersion, command, data, guid);
            return request;
        }
    }
}
