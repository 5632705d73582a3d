/*
 * Request and response shapes for fetching service categories by id. The request serializes its id
 * list under "ids", and the response reads a "service_categories" array.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using welbeTra.Core.Units.Services.Models;

namespace welbeTra.Core.Units.Services.DTO
{
    public class GetServiceCategoriesData
    {
        /// <summary>
        /// Keeps the caller's list itself, so later changes to it show up in the serialized
        /// request.
        /// </summary>
        public GetServiceCategoriesData(List<string> serviceCategoryIds)
        {
            Ids = serviceCategoryIds;
        }

        [JsonProperty(PropertyName = "ids")]
        public List<string> Ids;
    }

    public class GetServiceCategoriesResponse
    {
        [JsonProperty(PropertyName = "service_categories")]
        public IEnumerable<ServiceCategory> ServiceCategories;
    }
}
