/*
 * Applies a pushed patient update to the local sync store. The message payload is read as a
 * patient, and its entity, address links and relationships are written through sync services
 * resolved from the MvvmCross container. Each step is awaited before the next starts. Address
 * links and relationships are cleared by patient id before they are written again from the
 * payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Addresses.Entities;
using welbeTra.Core.Units.Addresses.Mappers;
using welbeTra.Core.Units.Patients.Entities;
using welbeTra.Core.Units.Patients.Mappers;
using welbeTra.Core.Units.Patients.Models;
using welbeTra.Core.Common.Database.Abstractions;

namespace welbeTra.Core.Handlers
{
    class UpdatePatientHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            // Data must already be a JToken at runtime; any other type makes this cast throw
            // before the null check below runs.
            var patient = ((JToken)messageData.Data).ToObject<Patient>();

            // A null payload or a patient without an Id is dropped silently, because every later
            // write is keyed by the Id.
            if (patient?.Id == null) return;

            var dataContextService = Mvx.Resolve<ISyncDataContextService>();

            await dataContextService.PatientEntitySyncService
                .InsertOrUpdateWithoutTime(new List<PatientEntity>
                {
                    PatientMapper.ToEntity(patient)
                })
                .ConfigureAwait(false);

            // This delete, keyed by the patient id, runs before any address insert, so when
            // Addresses is null nothing is written back after it.
            await dataContextService.PatientAddressEntitySyncService
                .Delete(new List<string> { patient.Id })
                .ConfigureAwait(false);

            if (patient.Addresses != null)
            {
                await dataContextService.AddressEntitySyncService
                    .InsertOrUpdate(AddressMapper.ToEntities(patient.Addresses));

                await dataContextService.PatientAddressEntitySyncService
                    .InsertOrUpdate(AddressMapper.ToPatientAddresses(patient.Addresses.Select(y => y.Id), patient.Id));
            }

            // Relationships are deleted and then inserted again, in that order, so the stored set
            // is rebuilt from this payload.
            await dataContextService.RelationshipEntitySyncService
                .DeleteOnlyMyRelationShips(patient.Id)
                .ConfigureAwait(false);

            await dataContextService.RelationshipEntitySyncService
                .InsertRelationships(RelationshipMapper.ToEntities(patient.Relationships, patient.Id))
                .ConfigureAwait(false);
        }
    }
}
