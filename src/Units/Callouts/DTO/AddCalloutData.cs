/*
 * Wraps a GetCallout under the JSON key callout and exposes an Id for IOfflineObject.
 */
using welbeTra.Core.Units.Callouts.Models;
using welbeTra.Core.Units.OfflineData.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Callouts.DTO
{
	public class AddCalloutData : IOfflineObject
	{
		[JsonProperty(PropertyName = "callout")]
		public GetCallout GetCallout;

		public string Id { get; set; }
	}
}
