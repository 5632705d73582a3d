/*
 * Holds the known integration types with display names and finds an entry by enum value.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Departments.Helpers
{
    public static class IntegrationTypeHelper
    {
        /// <summary>
        /// Only Prinovex is listed; names are translated once at first use.
        /// </summary>
        public static readonly List<IntegrationType> IntegrationTypes = new List<IntegrationType>
        {
            new IntegrationType
            {
                Type = IntegrationTypeEnum.Prinovex,
                Name = Translator.GetText("PrinovexIntegration")
            }
        };

        /// <summary>
        /// Returns the matching IntegrationTypes entry; with Prinovex as the only entry, any other
        /// enum value gives null.
        /// </summary>
        public static IntegrationType GetCurrentDepartmentType(IntegrationTypeEnum type)
        {
            return IntegrationTypes.FirstOrDefault(x => x.Type == type);
        }
    }
}
