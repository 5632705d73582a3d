/*
 * Base for type-safe enumerations: subclasses pass an integer value and a name to the protected
 * constructor, and both stay read-only.
 */
namespace welbeTra.Core.Common.Network.Rest.Enums
{
    public class TypesafeEnum
    {
        public int Value { get; }
        public string Name { get; }
        protected TypesafeEnum(int value, string name)
        {
            Name = name;
            Value = value;
        }
    }
}
