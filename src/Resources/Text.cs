/*
 * Relationship texts read through Translator.GetText, with each property's own name as the key, so
 * renaming a property changes which entry it finds, and an entry missing from the language file
 * shows the property name itself. Nothing is cached here: every read looks the text up in the
 * language set by Translator.CultureInfo at that moment, so a value kept by a caller does not
 * follow a later language change.
 */
namespace welbeTra.Core.Resources
{
    /// <summary>
    /// Texts of the patient relationships, named as their keys.
    /// </summary>
    public static class Text
    {
        public static string MarriageString => Translator.GetText(nameof(MarriageString));
        public static string MarriageMaleString => Translator.GetText(nameof(MarriageMaleString));
        public static string MarriageFemaleString => Translator.GetText(nameof(MarriageFemaleString));
        public static string BrotherlyString => Translator.GetText(nameof(BrotherlyString));
        public static string BrotherlyMaleString => Translator.GetText(nameof(BrotherlyMaleString));
        public static string BrotherlyFemaleString => Translator.GetText(nameof(BrotherlyFemaleString));
        public static string PaternalString => Translator.GetText(nameof(PaternalString));
        public static string PaternalMaleString => Translator.GetText(nameof(PaternalMaleString));
        public static string PaternalFemaleString => Translator.GetText(nameof(PaternalFemaleString));
        /// <summary>
        /// The relative forms come only as male and female, with no general text.
        /// </summary>
        public static string RelativePaternalMaleString => Translator.GetText(nameof(RelativePaternalMaleString));
        public static string RelativePaternalFemaleString => Translator.GetText(nameof(RelativePaternalFemaleString));
        public static string GrandparentString => Translator.GetText(nameof(GrandparentString));
        public static string GrandparentMaleString => Translator.GetText(nameof(GrandparentMaleString));
        public static string GrandparentFemaleString => Translator.GetText(nameof(GrandparentFemaleString));
        public static string RelativeGrandparentMaleString => Translator.GetText(nameof(RelativeGrandparentMaleString));
        public static string RelativeGrandparentFemaleString => Translator.GetText(nameof(RelativeGrandparentFemaleString));
        /// <summary>
        /// Children and grandchildren have only a general text.
        /// </summary>
        public static string ChildrenString => Translator.GetText(nameof(ChildrenString));
        public static string GrandchildrenString => Translator.GetText(nameof(GrandchildrenString));
    }
}
