/*
 * Holds a fixed list that pairs six tax type enum values with display names taken from
 * Translator.GetText, and finds an entry by a nullable enum value.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Departments.Helpers
{
    public static class TaxTypeHelper
    {
        /// <summary>
        /// The entries are listed E, A, B, V, G, D, and code that walks the list sees them in that
        /// order; their names are fetched once, when the static list is first built.
        /// </summary>
        public static readonly List<TaxType> TaxTypes = new List<TaxType>
        {
            new TaxType
            {
                Name = Translator.GetText("TaxTypeEString"),
                Type = TaxTypeEnum.TypeE
            },
            new TaxType
            {
                Name = Translator.GetText("TaxTypeAString"),
                Type = TaxTypeEnum.TypeA
            },
            new TaxType
            {
                Name = Translator.GetText("TaxTypeBString"),
                Type = TaxTypeEnum.TypeB
            },
            new TaxType
            {
                Name = Translator.GetText("TaxTypeVString"),
                Type = TaxTypeEnum.TypeV
            },
            new TaxType
            {
                Name = Translator.GetText("TaxTypeGString"),
                Type = TaxTypeEnum.TypeG
            },
            new TaxType
            {
                Name = Translator.GetText("TaxTypeDString"),
                Type = TaxTypeEnum.TypeD
            }
        };
        /// <summary>
        /// Accepts a nullable value, so a department with no tax type can be passed straight in.
        /// </summary>
        public static TaxType GetCurrentTaxType(TaxTypeEnum? type)
        {
            // A null type returns null at once without searching the list.
            if (type == null)
            {
                return null;
            }
            // A value that is not in the list also gives null, so callers must handle null from
            // either path.
            return TaxTypes.FirstOrDefault(x => x.Type == type);
        }
    }
}
