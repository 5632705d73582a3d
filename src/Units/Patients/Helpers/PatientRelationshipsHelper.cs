/*
 * Turns relationship types into localized display text through Translator.
 * GetPatientRelationShipName chooses gendered wording, and isRelative picks between two paired
 * texts for the parent and grandparent kinds. PatientRelationships is a fixed list of the six
 * types with neutral names. It is built once when the class is first used, so its names keep the
 * Translator language of that moment.
 */
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Patients.Enums;
using welbeTra.Core.Units.Patients.Models;

using System;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Patients.Helpers
{
    public static class PatientRelationshipsHelper
    {
        #region Public Methods

        /// <summary>
        /// Gender.Female uses the female texts, and every other Gender value uses the male ones.
        /// For example, Female with Paternal and isRelative true gives
        /// RelativePaternalFemaleString.
        /// </summary>
        public static string GetPatientRelationShipName(this Gender gender, PatientRelationshipsEnum type, bool isRelative)
        {
            if(gender == Gender.Female)
            {
                return GetFemaleRelationShipName(type, isRelative);
            }

            return GetMaleRelationShipName(type, isRelative);
        }

        #endregion

        #region Private Methods

        private static string GetFemaleRelationShipName(PatientRelationshipsEnum type, bool isRelative)
        {
            switch(type)
            {
                // Marriage and Brotherly ignore isRelative.
                case PatientRelationshipsEnum.Marriage: return Translator.GetText(nameof(Text.MarriageFemaleString));
                case PatientRelationshipsEnum.Brotherly: return Translator.GetText(nameof(Text.BrotherlyFemaleString));
                case PatientRelationshipsEnum.Paternal: return isRelative ? Translator.GetText(nameof(Text.RelativePaternalFemaleString)) : Translator.GetText(nameof(Text.PaternalFemaleString));
                case PatientRelationshipsEnum.Grandparent: return isRelative ? Translator.GetText(nameof(Text.RelativeGrandparentFemaleString)) : Translator.GetText(nameof(Text.GrandparentFemaleString));
                // Children uses the same two keys as Paternal in swapped order. With isRelative
                // true it gives PaternalFemaleString, which Paternal gives when isRelative is
                // false. Grandchildren mirrors Grandparent the same way, matching the pairs that
                // ReverseType swaps.
                case PatientRelationshipsEnum.Children: return isRelative ? Translator.GetText(nameof(Text.PaternalFemaleString)) : Translator.GetText(nameof(Text.RelativePaternalFemaleString));
                case PatientRelationshipsEnum.Grandchildren: return isRelative ? Translator.GetText(nameof(Text.GrandparentFemaleString)) : Translator.GetText(nameof(Text.RelativeGrandparentFemaleString));
                // Any type outside the six gives an empty string, not an error.
                default: return string.Empty;
            }
        }

        private static string GetMaleRelationShipName(PatientRelationshipsEnum type, bool isRelative)
        {
            switch(type)
            {
                // The male branch mirrors the female one key for key, with Male texts in place of
                // Female.
                case PatientRelationshipsEnum.Marriage: return Translator.GetText(nameof(Text.MarriageMaleString));
                case PatientRelationshipsEnum.Brotherly: return Translator.GetText(nameof(Text.BrotherlyMaleString));
                case PatientRelationshipsEnum.Paternal: return isRelative ? Translator.GetText(nameof(Text.RelativePaternalMaleString)) : Translator.GetText(nameof(Text.PaternalMaleString));
                case PatientRelationshipsEnum.Grandparent: return isRelative ? Translator.GetText(nameof(Text.RelativeGrandparentMaleString)) : Translator.GetText(nameof(Text.GrandparentMaleString));
                // As in the female branch, Children and Grandchildren reuse the Paternal and
                // Grandparent keys with isRelative inverted.
                case PatientRelationshipsEnum.Children: return isRelative ? Translator.GetText(nameof(Text.PaternalMaleString)) : Translator.GetText(nameof(Text.RelativePaternalMaleString));
                case PatientRelationshipsEnum.Grandchildren: return isRelative ? Translator.GetText(nameof(Text.GrandparentMaleString)) : Translator.GetText(nameof(Text.RelativeGrandparentMaleString));
                // Unknown types give an empty string here too.
                default: return string.Empty;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The getter always returns the same mutable list, so a change made by any caller is seen
        /// by all. The order is Marriage, Brotherly, Paternal, Grandparent, Children,
        /// Grandchildren.
        /// </summary>
        public static List<PatientRelationships> PatientRelationships { get; } = new List<PatientRelationships>
        {
            new PatientRelationships
            {
                // These neutral names come from keys without a gender suffix, unlike those in the
                // methods above.
                Type = PatientRelationshipsEnum.Marriage,
                Name = Translator.GetText(nameof(Text.MarriageString))
            },
            new PatientRelationships
            {
                Type = PatientRelationshipsEnum.Brotherly,
                Name = Translator.GetText(nameof(Text.BrotherlyString))
            },
            new PatientRelationships
            {
                Type = PatientRelationshipsEnum.Paternal,
                Name = Translator.GetText(nameof(Text.PaternalString))
            },
            new PatientRelationships
            {
                Type = PatientRelationshipsEnum.Grandparent,
                Name = Translator.GetText(nameof(Text.GrandparentString))
            },
            new PatientRelationships
            {
                Type = PatientRelationshipsEnum.Children,
                Name = Translator.GetText(nameof(Text.ChildrenString))
            },
            new PatientRelationships
            {
                Type = PatientRelationshipsEnum.Grandchildren,
                Name = Translator.GetText(nameof(Text.GrandchildrenString))
            }
        };

        #endregion
    }
}
