/*
 * One save operation for a clinic, returning a TryResult holding a string.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Clinics.Models;

namespace welbeTra.Core.Units.Clinics.Services.Abstractions
{
    public interface IClinicOperationService
    {
        Task<TryResult<string>> SaveClinic(Clinic clinic);
    }
}
