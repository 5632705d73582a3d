/*
 * Declares create and update operations for a Service model, each reporting its result as a
 * TryResult carrying a string.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Services.Models;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IServiceOperationService
    {
        Task<TryResult<string>> CreateService(Service serviceData);
        Task<TryResult<string>> UpdateService(Service serviceData);
    }
}
