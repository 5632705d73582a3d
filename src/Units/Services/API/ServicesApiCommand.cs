/*
 * Defines a fixed set of service API commands as a typesafe enum, each pairing an integer value
 * with a snake_case command name.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Services.API
{
    internal class ServicesApiCommand : TypesafeEnum
    {
        /// <summary>
        /// The constructor is public, so instances beyond the static fields below can be created;
        /// both arguments go unchanged to the base class.
        /// </summary>
        public ServicesApiCommand(int value, string name) : base(value, name) { }

        public static readonly ServicesApiCommand GetUpdatedServices = new ServicesApiCommand(1, "get_updated_services");
        public static readonly ServicesApiCommand GetServices = new ServicesApiCommand(2, "get_services");
        public static readonly ServicesApiCommand AddService = new ServicesApiCommand(3, "add_service");
        public static readonly ServicesApiCommand EditService = new ServicesApiCommand(4, "edit_service");
        /// <summary>
        /// The wire name here drops the field's "On" prefix.
        /// </summary>
        public static readonly ServicesApiCommand OnUpdateService = new ServicesApiCommand(5, "update_service");
        public static readonly ServicesApiCommand GetUpdateDepartmentServicesInfo = new ServicesApiCommand(6, "get_updated_department_services_info");
        public static readonly ServicesApiCommand OnUpdateDepartmentServicesInfo = new ServicesApiCommand(7, "update_department_services_info");
    }
}
