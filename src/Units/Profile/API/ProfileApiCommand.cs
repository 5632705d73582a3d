/*
 * Defines the only profile API command as a typed value that pairs the number 1 with the name
 * "get_profile".
 */
namespace welbeTra.Core.Units.Profile.API
{
    using welbeTra.Core.Common.Network.Rest.Enums;

    internal sealed class ProfileApiCommand : TypesafeEnum
    {
        public ProfileApiCommand(int value, string name) : base(value, name)
        {
        }
        public static readonly ProfileApiCommand GetProfile = new ProfileApiCommand(1, "get_profile");
    }
}
