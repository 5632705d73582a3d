/*
 * Pairs an integration type enum value with its display name.
 */
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.Enums;

namespace welbeTra.Core.Units.Departments.Models
{
    public class IntegrationType
    {
        public IntegrationTypeEnum Type { get; set; }
        public string Name { get; set; }
    }
}
