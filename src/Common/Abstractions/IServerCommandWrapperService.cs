using System;
using System.Threading.Tasks;

namespace welbeTra.Core.Common.Abstractions
{
    /// <summary>
    /// Runs a screen's server work and reports its exceptions. The "WithBusy" forms mark the screen
    /// busy while they run; the "Internet" forms first check that the server can be reached.
    /// </summary>
    public interface IServerCommandWrapperService
    {
        event EventHandler<bool> IsBusyChanged;

        Task ServerCommandWrapperParallel(Func<Task> action);

        Task ServerCommandWrapperParallelWithoutNotify(Func<Task> action);

        Task ServerCommandWrapperWithBusy(Func<Task> action);

        Task InternetServerCommandWrapperParallel(Func<Task> action);

        Task InternetServerCommandWrapperWithBusy(Func<Task> action);
    }
}
