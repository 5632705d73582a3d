/*
 * Standalone string extensions for slicing, padding, replacing, case changes and splitting. Each
 * one handles null its own way: some treat it as empty, while others throw.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;

namespace welbeTra.Core.Common.Extensions
{
    public static class StringExtension
    {
        public static string SafeSubstring(this string value, int startIndex, int length)
        {
            // Skip and Take never throw on out-of-range counts. A negative startIndex skips
            // nothing, and a null value gives an empty string.
            return new string((value ?? string.Empty).ToCharArray().Skip(startIndex).Take(length).ToArray());
        }

        public static string RemoveSpecialCharacters(this string value)
        {
            // Each character that is not a word character becomes one space, so the length is
            // kept. Underscore counts as a word character and stays.
            return Regex.Replace(value, @"[^\w\d]", " ");
        }

        public static string ReplaceAt(this string value, int index, char insert)
        {
            if(string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("String is null or empty!");
            }

            if (value.Length <= index)
            {
                throw new ArgumentOutOfRangeException();
            }

            // A negative index passes the check above but throws on this array access.
            var items = value.ToCharArray();
            items[index] = insert;
            return new string(items);
        }

        public static string FillByCharacter(this string value, int length, char insert = ' ', bool prefix = false)
        {
            if (value == null)
                throw new ArgumentNullException();

            // Pads one character at a time until the length is reached. For example, "7" with
            // length 3, '0' and prefix true gives "007". A value already at least that long comes
            // back unchanged.
            while(value.Length < length)
                value = prefix ? $"{insert}{value}" : $"{value}{insert}";

            return value;
        }


        public static string ReplaceRange(this string value, int start, int length, string replacement = "")
        {
            if (value == null)
                throw new ArgumentNullException();

            // An out-of-range span does not throw; the replacement is appended to the whole value
            // instead.
            if (start < 0 || (start + length) > value.Length)
                return $"{value}{replacement}";

            // For example, "abcdef" with start 1, length 2 and "X" gives "a", "X" and "def",
            // joined as "aXdef". Empty pieces are dropped before joining.
            var items = new List<string> { value.Substring(0, start), replacement, value.Substring(start + length, value.Length - (start + length)) };
            return string.Join("", items.Where(x => !string.IsNullOrEmpty(x)).ToList());
        }

        public static bool Contains(this string value, string query, bool ignoreRegistry = false)
        {
            // ToLower and IndexOf both use the current culture. An empty query always matches,
            // because IndexOf returns 0 for it.
            var purged = ignoreRegistry ? value.ToLower() : value;
            var purgedQuery = ignoreRegistry ? query.ToLower() : query;
            return purged.IndexOf(purgedQuery) >= 0;
        }

        public static string GetFirstUpperCase(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            if (value.Length == 1)
                return $"{char.ToUpper(value[0])}";

            // Only the first character is upper-cased; the rest of the string is left as it is.
            return $"{char.ToUpper(value.First())}{value.Substring(1)}";
        }

        /// <summary>
        /// Splits search text on spaces with no empty words, so repeated spaces add nothing. Text
        /// without words gives one empty word, whose "%%" pattern matches every row. A null value
        /// throws.
        /// </summary>
        public static string[] SearchWords(this string value) =>
            value.Split(' ').Where(x => x.Length > 0).DefaultIfEmpty(string.Empty).ToArray();

        public static List<string> SplitWithTrim(this string value, char splitChar)
        {
            if (string.IsNullOrEmpty(value))
                return new List<string>();

            var items = value.Split(new char[] { splitChar });
            // Blank parts are dropped and the rest are trimmed. For example, " a, ,b " split on
            // ',' gives "a" and "b".
            return items.Where(x => !string.IsNullOrWhiteSpace(x)).Select(s => s.Trim()).ToList();
        }
    }
}
