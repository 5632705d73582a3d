/*
 * Request body for GetPatients. The constructor keeps the caller's id list by reference, without
 * copying it, and it is serialized under "ids".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace welbeTra.Core.Units.Patients.DTO
{
    public class GetPatientsData
    {
        #region Constructors

        public GetPatientsData(List<string> ids)
        {
            Ids = ids;
        }

        #endregion

        #region Properties

        [JsonProperty(PropertyName = "ids")]
        public List<string> Ids;

        #endregion
    }
}
