/*
 * Provides the same kind of command set for materials: five static readonly instances of a
 * TypesafeEnum subclass, each pairing an integer with a snake_case name.
 */
using welbeTra.Core.Common.Network.Rest.Enums;

namespace welbeTra.Core.Units.Materials.API
{
    class MaterialsApiCommand : TypesafeEnum
    {
        /// <summary>
        /// Passes the value and name unchanged to the TypesafeEnum base.
        /// </summary>
        public MaterialsApiCommand(int value, string name) : base(value, name)
        {
        }

        /// <summary>
        /// These names match the category commands with the word category removed; for example,
        /// get_updated_material_categories becomes get_updated_materials.
        /// </summary>
        public static readonly MaterialsApiCommand GetUpdatedMaterials = new MaterialsApiCommand(1, "get_updated_materials");
        public static readonly MaterialsApiCommand GetMaterials = new MaterialsApiCommand(2, "get_materials");
        public static readonly MaterialsApiCommand AddMaterial = new MaterialsApiCommand(3, "add_material");
        public static readonly MaterialsApiCommand EditMaterial = new MaterialsApiCommand(4, "edit_material");
        public static readonly MaterialsApiCommand OnUpdateMaterial = new MaterialsApiCommand(4, "update_material");
    }

}
