/*
 * Tracks an authorization status and opens or closes a socket connection to match it. Initialize
 * and LogoutAsync both take the same one-slot semaphore, so a login and a logout never interleave.
 * Initialize returns true at once when already Authorized; otherwise it opens the socket and falls
 * back to Disconnected on failure or exception. LogoutAsync closes the socket unless already
 * Unauthorized and always leaves the status Unauthorized.
 */
using System;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Network.WS.Abstractions;

using System.Threading;

namespace welbeTra.Core.Common.Services
{
    internal class ApplicationAuthorizationService : IApplicationAuthorizationService, IApplicationAuthorizationStatusService
    {
        public AuthStatus Status { get; private set; } = AuthStatus.Unauthorized;

        private readonly ILoggerService _loggerService;
        private readonly ISocketAdapterService _socketAdapterService;

        /// <summary>
        /// With a count of 1 and a maximum of 1 this works as an async lock; every WaitAsync is
        /// paired with a Release in a finally block.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1, 1);

        public ApplicationAuthorizationService(ILoggerService iLoggerService, ISocketAdapterService iSocketAdapterService)
        {
            _loggerService = iLoggerService;
            _socketAdapterService = iSocketAdapterService;
        }

        public async Task<bool> Initialize()
        {
            await _blocker.WaitAsync().ConfigureAwait(false);

            try
            {
                if (Status == AuthStatus.Authorized)
                {
                    return true;
                }

                // The status becomes Authorized before the socket open completes, and below it is
                // set to Disconnected if opening fails.
                Status = AuthStatus.Authorized;

                bool isOpened = await _socketAdapterService.OpenAsync().ConfigureAwait(false);
                if (!isOpened)
                {
                    Status = AuthStatus.Disconnected;
                    return false;
                }

                return true;

            }
            catch (Exception ex)
            {
                // An exception from opening is logged and turned into a false result instead of
                // being rethrown.
                _loggerService.LogException(ex);
                Status = AuthStatus.Disconnected;
                return false;
            }
            finally
            {
                _blocker.Release();
            }
        }
      
        public async Task LogoutAsync()
        {
            await _blocker.WaitAsync().ConfigureAwait(false);

            try
            {
                // This early return still runs the finally block, which releases the semaphore.
                if (Status == AuthStatus.Unauthorized)
                    return;
                try
                {
                    // Close errors are logged and swallowed so that the status still resets below.
                    await _socketAdapterService.CloseAsync();
                }
                catch (Exception ex)
                {
                    _loggerService.LogException(ex);
                }
            }
            finally
            {
                // This runs on every path, including from Disconnected, so a logout always ends
                // Unauthorized.
                Status = AuthStatus.Unauthorized;
                _blocker.Release();
            }
        }
    }
}
