/*
 * Saves a patient through the API and then mirrors the change locally by storing the patient,
 * replacing its relationship rows and notifying listeners of the change. Only a server error stops
 * the save early; other API failures still fall through to the local write.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.Enums;
using welbeTra.Core.Units.Patients.API.Abstractions;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Mappers;
using welbeTra.Core.Units.Patients.Models;
using welbeTra.Core.Units.Patients.Services.Abstractions;

namespace welbeTra.Core.Units.Patients.Services.Implementations
{
    class PatientOperationService : IPatientOperationService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IInternalNotificationHubService _internalNotificationHubService;
        private readonly IPatientsApiService _patientsApiService;

        public PatientOperationService(ISyncDataContextService syncDataContextService,
            IInternalNotificationHubService internalNotificationHubService,
            IPatientsApiService patientsApiService)
        {
            _syncDataContextService = syncDataContextService;
            _internalNotificationHubService = internalNotificationHubService;
            _patientsApiService = patientsApiService;
        }

        public async Task<TryResult<string>> SavePatient(Patient patientData)
        {
            var result = await _patientsApiService.SavePatient(patientData);

            // Any failed result other than ServerError is ignored here, so the local copy is
            // updated even when the API rejected the save for another reason.
            if (!result.OperationSucceeded)
            {
                if (result.ApiResult == ApiResult.ServerError)
                {
                    // On server error, the result string carries the API's error key, while
                    // success returns an empty string.
                    return TryResult.Create(false, result.ErrorKey);
                }
            }

            await _syncDataContextService.PatientEntitySyncService.InsertOrUpdateWithoutTime(new List<PatientEntity> { PatientMapper.ToEntity(patientData) });
            // Existing relationships for the patient id are deleted before inserting, so the saved
            // list replaces the old one instead of adding to it. A null or empty list therefore
            // leaves the patient with no stored relationships.
            await _syncDataContextService.RelationshipEntitySyncService.Delete(new List<string> { patientData.Id });

            if (patientData.Relationships != null && patientData.Relationships.Any())
            {
                await _syncDataContextService.RelationshipEntitySyncService.InsertRelationships(RelationshipMapper.ToEntities(patientData.Relationships, patientData.Id));
            }

            _internalNotificationHubService.PatientsChanged(new[] { PatientMapper.ToEntity(patientData) });

            return TryResult.Create(true, string.Empty);
        }
    }
}
