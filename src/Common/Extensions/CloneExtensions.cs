/*
 * Deep-copies an object by serializing it to JSON and back; a null source gives default(T).
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Common.Extensions
{
    public static class CloneExtensions
    {
        /// <summary>
        /// Deep copy.
        /// </summary>
        public static T Clone<T>(this T source)
        {
            return source != null ? JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source)) : default(T);
        }
    }
}
