/*
 * Shares one sign-in attempt among concurrent callers and remembers success, so later calls return
 * true at once. A sign-in deletes old documents, then initializes authorization; any exception
 * goes to the exception handler and yields false.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.Authorization.Abstractions;
using System;
using System.Threading.Tasks;
using MvvmCross.Platform;

namespace welbeTra.Core.Common.Services
{
    public class ApplicationTokenCoreService : IApplicationTokenCoreService
    {
        private readonly IApplicationAuthorizationService _applicationAuthorizationService;
        private readonly IDataCleanService _dataCleanService;
        private Task<bool> _loginTask;
        private bool _loggedIn;

        public ApplicationTokenCoreService(
            IApplicationAuthorizationService applicationAuthorizationService,
            IDataCleanService dataCleanService)
        {
            _applicationAuthorizationService = applicationAuthorizationService;
            _dataCleanService = dataCleanService;
        }

        public Task<bool> Login()
        {
            // A new attempt starts only when none exists or the last one finished; callers
            // arriving mid-attempt share its pending task.
            if (_loginTask?.IsCompleted ?? true)
                _loginTask = MakeLogin();

            return _loginTask;
        }

        public async Task<bool> MakeLogin()
        {
            if (_loggedIn)
                return true;

            try
            {
                await _dataCleanService.CleanOldDocuments();

                var result = await _applicationAuthorizationService.Initialize().ConfigureAwait(false);
                // A false result leaves the flag unset, so the next Login retries.
                return _loggedIn = result;
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IExceptionHandlerService>().HandleException(ex);
            }
            return false;
        }

        public async Task LogOut()
        {
            await _applicationAuthorizationService.LogoutAsync();
            // If LogoutAsync throws, neither field is reset.
            _loginTask = null;
            _loggedIn = false;
        }
    }
}
