/*
 * Declares an async delete by patient ids and two upserts of patient entities, InsertOrUpdate and
 * InsertOrUpdateWithoutTime, each returning a list.
 */
using welbeTra.Core.Units.Patients.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Patients.Services.Abstractions
{
	public interface IPatientEntitySyncService
	{
		Task Delete(List<string> patientIds);

		Task<List<PatientEntity>> InsertOrUpdate(List<PatientEntity> patientEntities);

        Task<List<PatientEntity>> InsertOrUpdateWithoutTime(List<PatientEntity> patientEntities);
	}
}
