/*
 * Base for enum-like classes whose instances pair an integer value with a string name.
 */
using System;

namespace welbeTra.Core.Common.Network.Rest.Enums
{
    public abstract class TypesafeEnum
    {
        public int Value { get; }
        public string Name { get; }

        protected TypesafeEnum(int value, string name)
        {
            Value = value;
            Name = name;
        }

        public override bool Equals(object obj)
        {
            if (obj is TypesafeEnum)
            {
                TypesafeEnum e = (TypesafeEnum)obj;
                // The runtime subclass is not checked, so instances of different subclasses with
                // the same value and name compare equal.
                return Value == e.Value && Name.Equals(e.Name);
            }

            return false;

        }
    }
}
