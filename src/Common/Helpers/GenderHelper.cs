/*
 * Maps between the Gender enum and two display strings, both taken from
 * Translator.GetText("MaleString") and Translator.GetText("FemaleString"). GetCurrentGender uses
 * exact, case-sensitive equality, so null or any other text gives Gender.Unknown.
 * GetCurrentGenderString gives an empty string for any value other than Male or Female. Mapping an
 * enum value to text and back therefore returns the same value only for Male and Female.
 */
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Resources;
using welbeTra.Core.ViewModels;

namespace welbeTra.Core.Common.Helpers
{
    public static class GenderHelper
    {
        public static List<string> GetGenders()
        {
            return new List<string>
            {
                Translator.GetText("MaleString"),
                Translator.GetText("FemaleString")
            };
        }

        public static Gender GetCurrentGender(string gender)
        {
            if (gender == Translator.GetText("MaleString"))
                return Gender.Male;

            if (gender == Translator.GetText("FemaleString"))
                return Gender.Female;

            return Gender.Unknown;
        }

        public static string GetCurrentGenderString(this Gender gender)
        {
            if (gender == Gender.Male)
                return Translator.GetText("MaleString");

            if (gender == Gender.Female)
                return Translator.GetText("FemaleString");

            return string.Empty;
        }
    }
}
