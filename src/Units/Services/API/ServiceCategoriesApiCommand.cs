/*
 * Defines a fixed set of service-category commands, each pairing an integer value with a
 * snake_case name handed to the TypesafeEnum base constructor.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Services.API
{
    /**
 * Commands based on enum class.
 */
    public class ServiceCategoriesApiCommand : TypesafeEnum
    {
        #region Constructors

        /// <summary>
        /// Because this constructor is public, code outside this class can create further commands.
        /// The values 1 to 5 are already used by the fields below.
        /// </summary>
        public ServiceCategoriesApiCommand(int value, string name) : base(value, name)
        {
        }

        #endregion

        #region Public Properties

        public static readonly ServiceCategoriesApiCommand GetUpdatedServiceCategories = new ServiceCategoriesApiCommand(1, "get_updated_service_categories");
        public static readonly ServiceCategoriesApiCommand GetServiceCategories = new ServiceCategoriesApiCommand(2, "get_service_categories");
        public static readonly ServiceCategoriesApiCommand EditServiceCategory = new ServiceCategoriesApiCommand(3, "edit_service_category");
        public static readonly ServiceCategoriesApiCommand AddServiceCategory = new ServiceCategoriesApiCommand(4, "add_service_category");

        /// <summary>
        /// Its name drops the field's On prefix, whereas the four commands above use names that
        /// match their field names in snake case.
        /// </summary>
        public static readonly ServiceCategoriesApiCommand OnUpdateServiceCategory = new ServiceCategoriesApiCommand(5, "update_service_category");

        #endregion
    }
}
