/*
 * Maintains patient-to-address links. Delete takes patient ids, not address ids, unlike
 * IAddressEntitySyncService. DeleteByAddressId removes one address's links for the given patients.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Addresses.Entities;

namespace welbeTra.Core.Units.Addresses.Services.Abstractions
{
	public interface IPatientAddressEntitySyncService
	{
		Task Delete(List<string> patientIds);
		Task<List<PatientAddressEntity>> InsertOrUpdate(List<PatientAddressEntity> addressEntities);
		Task DeleteByAddressId(string addressId, IEnumerable<string> patientIds);
	}
}
