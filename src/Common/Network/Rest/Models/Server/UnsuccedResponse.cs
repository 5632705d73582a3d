/*
 * Shared failure reply with status code 100999 and message Unsuceed. The private constructor
 * leaves Instance as the only object of this type.
 */
namespace welbeTra.Core.Common.Network.Rest.Models.Server
{
    public class UnsuccedResponse : ServerResponseData
    {
        private UnsuccedResponse()
        {
        }

        public static readonly UnsuccedResponse Instance = new UnsuccedResponse()
        {
            Status = new ServerStatus()
            {
                Code = 100999,
                Message = "Unsuceed"
            }
        };
    }
}
