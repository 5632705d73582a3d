using System;
using System.Linq;

namespace welbeTra.Core.Helpers
{
    /// <summary>
    /// Normalises and checks what an editor's fields hold.
    /// </summary>
    public static class InputExtensions
    {
        /// <summary>
        /// The digits of a formatted phone number, e.g. "+38 (050) 123-45-67" gives "380501234567".
        /// Null stays null.
        /// </summary>
        public static string RawPhoneNumber(this string phone)
        {
            return phone == null ? null : new string(phone.Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// A birthday is set, not in the future and less than 150 years ago.
        /// </summary>
        public static bool IsValidBirthday(this DateTime? birthday)
        {
            return birthday.HasValue && birthday.Value.Date <= DateTime.Today && birthday.Value.Date > DateTime.Today.AddYears(-150);
        }
    }
}
