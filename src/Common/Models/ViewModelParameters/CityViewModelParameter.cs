/*
 * Operation parameter that adds a region id string to the base Operation and Id.
 */
namespace welbeTra.Core.Common.Models.ViewModelParameters
{
    public class CityViewModelParameter : ViewModelOperationParameter
    {
        public string RegionId;
    }
}
