/*
 * Looks up a log level for an exception by its exact runtime type in a type-to-level dictionary.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Network.Rest.Abstractions;

namespace welbeTra.Core.Common.Services
{
    internal class LoggerService : ILoggerService
    {
        private readonly Dictionary<Type, LogLevel> _logLevelDictionary = new Dictionary<Type, LogLevel>();

        public void LogException(Exception e)
        {
            // The key is e.GetType(), so an entry for a base type does not match a derived
            // exception; a null e throws before the lookup.
            if (_logLevelDictionary.TryGetValue(e.GetType(), out LogLevel level))
            {
                switch (level)
                {
                    case LogLevel.Error:
                        break;
                    case LogLevel.Info:
                        break;
                }
            }
            else
            {
                
            }
        }
    }
}
