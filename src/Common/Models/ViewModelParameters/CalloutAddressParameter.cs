/*
 * Holds a region name and a city name, both plain strings that start as null.
 */
namespace welbeTra.Core.Common.Models.ViewModelParameters
{
    public class CalloutAddressParameter
    {
        public string RegionName
        {
            get;
            set;
        }

        public string CityName
        {
            get;
            set;
        }
    }
}
