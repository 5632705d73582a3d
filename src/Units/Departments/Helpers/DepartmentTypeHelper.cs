/*
 * Holds a fixed list that pairs the Station and Callout department types with display names, and
 * finds an entry by enum value.
 */
using System.Collections.Generic;
using System.Linq;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Departments.Helpers
{
    public static class DepartmentTypeHelper
    {
        /// <summary>
        /// Translator.GetText runs once, when the static list is first built, so later text changes
        /// do not reach these names.
        /// </summary>
        public static readonly List<DepartmentType> Departments = new List<DepartmentType>
        {
            new DepartmentType
            {
                Type = DepartmentTypeEnum.Station,
                Name = Translator.GetText("StationDepartment")
            },
            new DepartmentType
            {
                Type = DepartmentTypeEnum.Callout,
                Name = Translator.GetText("CalloutDepartment")
            }
        };

        /// <summary>
        /// Returns the first entry whose Type matches, or null for any enum value that is not in
        /// the list.
        /// </summary>
        public static DepartmentType GetCurrentDepartmentType(DepartmentTypeEnum type)
        {
            return Departments.FirstOrDefault(x => x.Type == type);
        }
    }
}
