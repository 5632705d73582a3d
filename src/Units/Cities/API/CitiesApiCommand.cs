/*
 * Defines the cities API commands as static instances, each pairing an integer value with a
 * snake_case name passed to the TypesafeEnum base.
 */
using welbeTra.Core.Common.Network.Rest.Enums;
namespace welbeTra.Core.Units.Cities.API
{
    class CitiesApiCommand : TypesafeEnum
    {
        /// <summary>
        /// The constructor is public, so code outside this class can create commands besides those
        /// listed here.
        /// </summary>
        public CitiesApiCommand(int value, string name) : base(value, name) { }

        public static readonly CitiesApiCommand GetUpdatedCities = new CitiesApiCommand(1, "get_updated_cities");
        public static readonly CitiesApiCommand GetCities = new CitiesApiCommand(2, "get_cities");
        public static readonly CitiesApiCommand AddCity = new CitiesApiCommand(3, "add_city");
        public static readonly CitiesApiCommand EditCity = new CitiesApiCommand(4, "edit_city");
        public static readonly CitiesApiCommand OnUpdateCity = new CitiesApiCommand(4, "update_city");
    }
}
