/*
 * JSON body whose "result" member is deserialized into Data.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Common.Models.DTO
{
    public class FileResponse
    {
        [JsonProperty(PropertyName = "result")]
        public string Data;
    }
}
