/*
 * Defines a fixed set of material-category command instances, each pairing an integer value with a
 * lower-case snake_case name that is passed to the TypesafeEnum base.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Materials.API
{
    class MaterialCategoriesApiCommand : TypesafeEnum
    {
        /// <summary>
        /// Hands the value and the name straight to the TypesafeEnum base constructor and adds no
        /// state of its own.
        /// </summary>
        public MaterialCategoriesApiCommand(int value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// Each field is built once during class initialization, as static readonly fields are, and
        /// then reused wherever it is referenced.
        /// </summary>
        public static readonly MaterialCategoriesApiCommand GetUpdatedMaterialCategories = new MaterialCategoriesApiCommand(1, "get_updated_material_categories");
        public static readonly MaterialCategoriesApiCommand GetMaterialCategories = new MaterialCategoriesApiCommand(2, "get_material_categories");
        public static readonly MaterialCategoriesApiCommand AddMaterialCategory = new MaterialCategoriesApiCommand(3, "add_material_category");
        public static readonly MaterialCategoriesApiCommand EditMaterialCategory = new MaterialCategoriesApiCommand(4, "edit_material_category");
        public static readonly MaterialCategoriesApiCommand OnUpdateMaterialCategory = new MaterialCategoriesApiCommand(4, "update_material_category");
    }
}
