/*
 * Runs screen actions so that their exceptions are logged rather than thrown, with an optional
 * user alert, optional busy tracking and, in the Internet variants, a network check first. The
 * returned task completes without error once the action has finished or failed, since Run catches
 * every exception from the action.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Resources;

namespace welbeTra.Core.Common.Services
{
    /// <summary>
    /// One per screen. Busy stays on while any wrapped call with busy is still running.
    /// </summary>
    public class ServerCommandWrapperService : IServerCommandWrapperService
    {
        /// <summary>
        /// Number of busy-tracked calls still running, changed only through Interlocked so
        /// overlapping calls on different threads keep the count right.
        /// </summary>
        private int _busyCount;

        public event EventHandler<bool> IsBusyChanged;

        public Task ServerCommandWrapperParallel(Func<Task> action) => Run(action, false, true);

        public Task ServerCommandWrapperParallelWithoutNotify(Func<Task> action) => Run(action, false, false);

        public Task ServerCommandWrapperWithBusy(Func<Task> action) => Run(action, true, true);

        public async Task InternetServerCommandWrapperParallel(Func<Task> action)
        {
            if (await HasInternet())
                await Run(action, false, true);
        }

        public async Task InternetServerCommandWrapperWithBusy(Func<Task> action)
        {
            if (await HasInternet())
                await Run(action, true, true);
        }

        /// <summary>
        /// Without a connection to the server the user is told so and nothing runs.
        /// </summary>
        private static async Task<bool> HasInternet()
        {
            if (Mvx.Resolve<INetworkAccessibilityService>().HasAccess)
                return true;
            // The message uses the same general error key that HTTP failures get.
            await Mvx.Resolve<IUserInteractionService>().AlertAsync(Translator.GetText("internet_or_server_error"));
            return false;
        }

        private async Task Run(Func<Task> action, bool busy, bool notify)
        {
            // Only the first of overlapping busy calls raises true: two overlapping calls move the
            // count from 0 to 1 (true), 1 to 2, 2 to 1, then 1 to 0 (false).
            if (busy && Interlocked.Increment(ref _busyCount) == 1)
                IsBusyChanged?.Invoke(this, true);
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                // The handler is resolved only when an action fails.
                var handler = Mvx.Resolve<IExceptionHandlerService>();
                if (notify)
                    handler.HandleException(ex);
                else
                    handler.HandleExceptionWithoutNotify(ex);
            }
            finally
            {
                // Decrementing in finally means a failing action still ends busy; only the last
                // call to finish raises false.
                if (busy && Interlocked.Decrement(ref _busyCount) == 0)
                    IsBusyChanged?.Invoke(this, false);
            }
        }
    }
}
