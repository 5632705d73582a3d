namespace welbeTra.Core.Common.Extensions
{
    public static class TypeHelpers
    {
        /// <summary>
        /// The type's full name with the given separator between its parts, e.g. for error keys.
        /// </summary>
        public static string TypeDescription<T>(char separator)
        {
            return typeof(T).FullName?.Replace('.', separator);
        }
    }
}
