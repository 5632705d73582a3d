/*
 * Reads the ext_id value returned by ChangeIntegrationCredentials into ExternalId.
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Departments.DTO
{
	public class ChangeIntegrationCredentialsResponse
	{
		[JsonProperty("ext_id")]
		public string ExternalId;
	}
}
