/*
 * Declares async reads of cached patients: by id, by phone number, by id set, paged lists and
 * paged text search. It also declares lighter FIO views for orders and autocomplete, and
 * relationship views for one patient. The two GetPatients overloads differ by argument: one pages
 * by count and offset, the other takes ids.
 */
using welbeTra.Core.Common.Database.DbView;
using welbeTra.Core.Units.Patients.DBViews;
using welbeTra.Core.Units.Patients.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Patients.Services.Abstractions
{
	public interface IPatientCacheService
	{
        Task<PatientEntity> GetPatient(string patientId);

        Task<List<PatientEntity>> GetPatients(int count, int offset);

		Task<List<PatientEntity>> SearchPatients(string query, int count, int offset);

        Task<PatientFioView> GetPatientForOrder(string patientId);

        Task<PatientEntity> GetPatientByNumber(string phoneNumber);

        Task<List<PatientFioView>> SearchPatientsForAutoComplete(string query);

        Task<List<PatientView>> GetPatientRelationships(string patientId);

        Task<List<PatientEntity>> GetPatients(IEnumerable<string> ids);
	}
}
