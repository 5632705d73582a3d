/*
 * Response of GetPrinovexLocations, deserializing the locations array into a list of
 * PrinovexLocation.
 */
using System.Collections.Generic;
using welbeTra.Core.Units.Departments.Models;
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Departments.DTO
{
	public class GetPrinovexLocationsResponse
	{
		[JsonProperty("locations")]
		public List<PrinovexLocation> PrinovexLocations;
	}
}
