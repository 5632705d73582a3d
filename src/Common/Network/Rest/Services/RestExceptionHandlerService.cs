using System.Net;
using welbeTra.Core.Common.Network.Rest.Abstractions;

namespace welbeTra.Core.Common.Network.Rest.Services
{
    /// <summary>
    /// Every HTTP failure gets the client's general error key: the server reports its own errors
    /// in the status of an HTTP 200 reply, so a failing HTTP status means the server was not
    /// reached properly.
    /// </summary>
    internal class RestExceptionHandlerService : IRestExceptionHandlerService
    {
        public string Handle(HttpStatusCode status)
        {
            return "internet_or_server_error";
        }
    }
}
