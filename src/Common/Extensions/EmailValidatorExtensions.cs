/*
 * Checks an email address against a list of rejected host strings first, then against a
 * case-insensitive address pattern.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace welbeTra.Core.Common.Extensions
{
    public static class EmailValidatorExtensions
    {
        /// <summary>
        /// Accepts letters, digits, underscore, hyphen, dot and plus before the @. After the @
        /// comes either a bracketed run of three dotted octets or dot-ended labels, then 2 to 12
        /// letters or 1 to 3 digits, with an optional closing bracket.
        /// </summary>
        private static string _pattern = @"^([a-zA-Z0-9_\-\.\+]+)@((\[[0-9]{1,3}" +
            @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
            @".)+))([a-zA-Z]{2,12}|[0-9]{1,3})(\]?)$";

        private static List<string> _restrictedEmailHosts = new List<string>
        {
            "@mail.ru",
            "@bk.ru",
            "@inbox.ru",
            "@list.ru",
            "@rambler.ru",
            "@rambler.ua",
            "@yandex.ru",
            "@yandex.ua",
            "@ya.ru",
            "@ya.ua",
            "@mail.ua",
        };

        public static bool IsValidEmail(this string email)
        {
            // Uses a plain substring match anywhere in the address. A null email throws at this
            // call.
            if (_restrictedEmailHosts.FirstOrDefault(x => email.Contains(x)) != null)
                return false;
            
            var regex = new Regex(_pattern, RegexOptions.IgnoreCase);
            return regex.IsMatch(email);
        }
    }
}
