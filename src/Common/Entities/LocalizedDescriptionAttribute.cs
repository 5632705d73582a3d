using System;
using System.ComponentModel;
using welbeTra.Core.Resources;

namespace welbeTra.Core.Common.Entities
{
    /// <summary>
    /// The description of an enum value, in the current interface language.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;

        public LocalizedDescriptionAttribute(string resourceKey)
        {
            _resourceKey = resourceKey;
        }

        public override string Description => Translator.GetText(_resourceKey);
    }
}
