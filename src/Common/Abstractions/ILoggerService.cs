/*
 * Single entry point for recording an exception; nothing is returned.
 */
using System;

namespace welbeTra.Core.Common.Abstractions
{
    public interface ILoggerService
    {
        void LogException(Exception e);
    }
}
