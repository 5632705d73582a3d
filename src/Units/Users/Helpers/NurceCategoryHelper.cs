/*
 * Converts between NurceCategory values and their translated labels for three categories:
 * NurceCategory0, NurceCategory1 and NurceCategory5. Labels are looked up through Translator on
 * every call, so the results follow the current language. Parsing compares against those same
 * lookups, so a label saved under another language no longer matches.
 */
using System.Collections.Generic;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Users.Enums;

namespace welbeTra.Core.Units.Users.Helpers
{
    public static class NurceCategoryHelper
    {
        /// <summary>
        /// Builds a new list on each call, in the order 0, 1, 5, for use as picker options.
        /// </summary>
        public static List<string> GetNurceCategories()
        {
            return new List<string>
            {
                Translator.GetText("NurceCategory0"),
                Translator.GetText("NurceCategory1"),
                Translator.GetText("NurceCategory5")
            };
        }

        /// <summary>
        /// The match is exact and case-sensitive. Example: the current label for NurceCategory1
        /// returns NurceCategory1, while null or any other text returns None.
        /// </summary>
        public static NurceCategory GetCurrentNurceCategory(string nurceCategory)
        {
            if (nurceCategory == Translator.GetText("NurceCategory0"))
                return NurceCategory.NurceCategory0;
            if (nurceCategory == Translator.GetText("NurceCategory1"))
                return NurceCategory.NurceCategory1;
            if (nurceCategory == Translator.GetText("NurceCategory5"))
                return NurceCategory.NurceCategory5;
            return NurceCategory.None;
        }

        /// <summary>
        /// Null, None or any category other than the three listed gives string.Empty.
        /// </summary>
        public static string GetCurrentNurceCategoryString(NurceCategory? nurceCategory)
        {
            if (nurceCategory == NurceCategory.NurceCategory0)
                return Translator.GetText("NurceCategory0");
            if (nurceCategory == NurceCategory.NurceCategory1)
                return Translator.GetText("NurceCategory1");
            if (nurceCategory == NurceCategory.NurceCategory5)
                return Translator.GetText("NurceCategory5");
            return string.Empty;
        }
    }
}
