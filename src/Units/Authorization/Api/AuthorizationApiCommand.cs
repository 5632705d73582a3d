/*
 * Represents authorization API commands as fixed instances, each built from an integer value and a
 * name.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Authorization.Api
{
    public class AuthorizationApiCommand : TypesafeEnum
    {
        public static readonly AuthorizationApiCommand Login = new AuthorizationApiCommand(1, "login");

        /// <summary>
        /// Being private, the constructor lets only this class create instances, so its static
        /// fields are the full set.
        /// </summary>
        private AuthorizationApiCommand(int value, string name) : base(value, name)
        {
        }
    }
}
