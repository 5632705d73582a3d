/*
 * Pairs a tax type enum value with its display name.
 */
using welbeTra.Core.Units.Departments.Enums;

namespace welbeTra.Core.Units.Departments.Models
{
    public class TaxType
    {
        public TaxTypeEnum Type { get; set; }
        public string Name { get; set; }
    }
}
