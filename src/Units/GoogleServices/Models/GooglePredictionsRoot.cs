using System.Collections.Generic;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.GoogleServices.Models
{
    /// <summary>
    /// Body of a Places autocomplete reply; only the "predictions" list is read.
    /// </summary>
    public class GooglePredictionsRoot
    {
        [JsonProperty(PropertyName = "predictions")]
        public List<Predictions> Predictions { get; set; }
    }
}
