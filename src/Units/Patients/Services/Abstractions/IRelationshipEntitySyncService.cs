/*
 * Declares async relationship-entity writes: a delete for a list of patient ids, a bulk insert,
 * and a delete that takes a single patient id.
 */
using welbeTra.Core.Units.Patients.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Patients.Services.Abstractions
{
	public interface IRelationshipEntitySyncService
	{
		Task Delete(List<string> patientIds);

		Task InsertRelationships(List<RelationshipEntity> relationshipEntities);

        Task DeleteOnlyMyRelationShips(string patientId);
	}
}
