/*
 * Applies a doctor update received over the socket. The payload becomes a Doctor and its row is
 * upserted. Its clinic link rows are deleted by the doctor's Id and reinserted from ClinicIds.
 * Payloads without an Id change nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using MvvmCross.Platform;

using Newtonsoft.Json.Linq;

using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Doctors.Entities;
using welbeTra.Core.Units.Doctors.Mappers;
using welbeTra.Core.Units.Doctors.Models;

namespace welbeTra.Core.Handlers
{
    internal class UpdateDoctorHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var doctor = ((JToken)messageData.Data).ToObject<Doctor>();
            if (null != doctor?.Id)
            {
                var dataService = Mvx.Resolve<ISyncDataContextService>();

                await dataService.DoctorsEntitySyncService.InsertOrUpdateWithoutTime(new List<DoctorEntity> { DoctorMapper.ToEntity(doctor) }).ConfigureAwait(false);

                await dataService.DoctorClinicsEntitySyncService.Delete(new List<string>() { doctor.Id });
                // When ClinicIds is null, the null-conditional operator makes Insert receive null
                // rather than an empty list.
                await dataService.DoctorClinicsEntitySyncService.Insert(doctor.ClinicIds?.ToDoctorClinicEntities(doctor.Id));
            }
        }
    }
}
