/*
 * Declares one async save of a patient model whose TryResult carries a string.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Patients.Models;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Patients.Services.Abstractions
{
	public interface IPatientOperationService
    {
        Task<TryResult<string>> SavePatient(Patient patientData); 
	}
}
