/*
 * Declares async fetches of patient entities, either by a list of ids or by a phone number, with
 * each result wrapped in a TryResult.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Patients.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Patients.Services.Abstractions
{
    public interface IPatientFetchService
	{
        Task<TryResult<List<PatientEntity>>> FetchPatients(List<string> ids);

        Task<TryResult<PatientEntity>> FetchPatientByNumber(string number);
	}
}
