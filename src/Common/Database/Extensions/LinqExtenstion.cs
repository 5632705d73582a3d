using System.Collections.Generic;
using System.Linq;

namespace welbeTra.Core.Common.Database.Extensions
{
    public static class LinqExtenstion
    {
        /// <summary>
        /// Splits a sequence into consecutive parts of at most size items, e.g. to keep the number of
        /// SQL parameters under SQLite's limit.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> Batch<T>(this IEnumerable<T> source, int size)
        {
            var batch = new List<T>(size);
            foreach (var item in source)
            {
                batch.Add(item);
                if (batch.Count == size)
                {
                    yield return batch;
                    batch = new List<T>(size);
                }
            }
            if (batch.Any())
                yield return batch;
        }
    }
}
