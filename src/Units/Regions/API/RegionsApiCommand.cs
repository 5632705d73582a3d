/*
 * Lists the regions API commands as fixed typed instances, each pairing a distinct number from 1
 * to 5 with a snake_case name.
 */
namespace welbeTra.Core.Units.Regions.API
{
    using welbeTra.Core.Common.Network.Rest.Enums;

    internal class RegionsApiCommand : TypesafeEnum
    {
        public RegionsApiCommand(int value, string name) : base(value, name)
        {
        }
        public static readonly RegionsApiCommand GetUpdatedRegions = new RegionsApiCommand(1, "get_updated_regions");
        public static readonly RegionsApiCommand GetRegions = new RegionsApiCommand(2, "get_regions");
        public static readonly RegionsApiCommand AddRegion = new RegionsApiCommand(3, "add_region");
        public static readonly RegionsApiCommand EditRegion = new RegionsApiCommand(4, "edit_region");
        /// <summary>
        /// The name passed here is "update_region", so unlike the other four, it does not follow
        /// the member name.
        /// </summary>
        public static readonly RegionsApiCommand OnUpdateRegion = new RegionsApiCommand(5, "update_region");
    }
}
