/*
 * Interprets server replies: a response counts as successful only when the error part of its
 * status equals Success, and an unauthorized status is turned into a logout type based on its
 * message.
 */
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Common.Network.Rest.Models.Server;

namespace welbeTra.Core.Common.Network.Rest.Services
{
    internal class ResponseHandlerService : IResponseHandlerService
    {
        public bool CheckResponse(ServerResponse response)
        {
            var errorPart = response.Status.GetStatusCodeErrorPart;
            if (errorPart == ResponseStatus.Success)
            {
                return true;
            }
            return false;
        }

        public LogoutType CheckUnauthorizedResponse(ServerStatus status)
        {
            // Any other message, including null, maps to InvalidActivation.
            if (status.Message == "invalid_credentials")
            {
                return LogoutType.InvalidCredentials;
            }
            return LogoutType.InvalidActivation;
        }
    }
}
