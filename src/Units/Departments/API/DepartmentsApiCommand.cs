/*
 * Defines the department API commands as a fixed set of static instances, each pairing an integer
 * value with a lowercase, underscore-separated name held by the TypesafeEnum base.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Departments.API
{
    internal class DepartmentsApiCommand : TypesafeEnum
    {
        /// <summary>
        /// Passes the value and name unchanged to the base type.
        /// </summary>
        public DepartmentsApiCommand(int value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Values run from 1 to 7 in declaration order; a field's name string can differ from its
        /// field name, for example OnUpdateDepartment carries "update_department".
        /// </summary>
        public static readonly DepartmentsApiCommand GetUpdatedDepartments = new DepartmentsApiCommand(1, "get_updated_departments");
        public static readonly DepartmentsApiCommand GetDepartments = new DepartmentsApiCommand(2, "get_departments");
        public static readonly DepartmentsApiCommand AddDepartment = new DepartmentsApiCommand(3, "add_department");
        public static readonly DepartmentsApiCommand EditDepartment = new DepartmentsApiCommand(4, "edit_department");
        public static readonly DepartmentsApiCommand GetPrinovexLocations = new DepartmentsApiCommand(5, "get_prinovex_locations");
        public static readonly DepartmentsApiCommand ChangeIntegrationCredentials = new DepartmentsApiCommand(6, "change_integration_credentials");
        public static readonly DepartmentsApiCommand OnUpdateDepartment = new DepartmentsApiCommand(7, "update_department");
    }
}
