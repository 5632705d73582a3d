/*
 * Two exception handlers with matching signatures, one named as skipping notification.
 */
using System;

namespace welbeTra.Core.Common.Abstractions
{
    public interface IExceptionHandlerService
    {
        void HandleException(Exception ex);

        void HandleExceptionWithoutNotify(Exception ex);
    }
}
