/*
 * Contract for activating the app with a code, returning a success result.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;

namespace welbeTra.Core.Units.Activation.Abstractions
{
    public interface IActivationService
    {
        Task<TryResult<string>> Activate(string activationCode);
    }
}
