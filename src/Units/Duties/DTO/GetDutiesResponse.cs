/*
 * Response whose "duties" JSON array fills Duties; Duties stays null if that key is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using welbeTra.Core.Units.Duties.Models;

namespace welbeTra.Core.Units.Duties.DTO
{
    public class GetDutiesResponse
    {
        [JsonProperty(PropertyName = "duties")]
        public IEnumerable<Duty> Duties;
    }
}
