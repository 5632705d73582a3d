/*
 * Request body for FindPatientByPhone. The constructor stores the number unchanged, and it is
 * serialized under "phone".
 */
using Newtonsoft.Json;

namespace welbeTra.Core.Units.Patients.DTO
{
    public class FindPatientByPhoneData
    {
        #region Constructors

        public FindPatientByPhoneData(string number)
        {
            this.Number = number;
        }

        #endregion

        #region Properties

        [JsonProperty(PropertyName = "phone")]
        public string Number;

        #endregion
    }
}
