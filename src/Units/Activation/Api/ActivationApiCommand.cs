/*
 * Defines activation API commands as typesafe enum instances, each pairing an integer value with a
 * name.
 */
namespace welbeTra.Core.Units.Activation.Api
{
    using welbeTra.Core.Common.Network.Rest.Enums;

    internal sealed class ActivationApiCommand : TypesafeEnum
    {
        /// <summary>
        /// Private, so the static fields declared here are the only instances that can exist.
        /// </summary>
        private ActivationApiCommand(int value, string name)
            : base(value, name)
        {
        }

        public static readonly ActivationApiCommand Activation =
            new ActivationApiCommand(value: 1, name: "activation");
    }
}
