/*
 * Single async sync entry point for clinics, with a bool outcome.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Clinics.Services.Abstractions
{
    public interface IClinicsSyncService
    {
        Task<bool> SyncClinics();
    }
}
