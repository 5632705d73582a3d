/*
 * Declares one async patient sync call that yields a bool.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Patients.Services.Abstractions
{
	public interface IPatientsSyncService
	{
		Task<bool> SyncPatients();
	}
}
