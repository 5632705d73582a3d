using System;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.PlatformAbstractions;

namespace welbeTra.Core.Common.Services
{
    /// <summary>
    /// Logs every unexpected error; HandleException also shows its message to the user without
    /// waiting for the alert to be dismissed.
    /// </summary>
    public class ExceptionHandlerService : IExceptionHandlerService
    {
        private readonly IUserInteractionService _userInteractionService;
        private readonly ILoggerService _loggerService;

        public ExceptionHandlerService(IUserInteractionService userInteractionService, ILoggerService loggerService)
        {
            _userInteractionService = userInteractionService;
            _loggerService = loggerService;
        }

        public void HandleException(Exception ex)
        {
            HandleExceptionWithoutNotify(ex);
            _userInteractionService.AlertAsync(ex.Message);
        }

        public void HandleExceptionWithoutNotify(Exception ex)
        {
            _loggerService.LogException(ex);
        }
    }
}
