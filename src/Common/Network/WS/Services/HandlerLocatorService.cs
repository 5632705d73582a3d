/*
 * Keeps a table from command strings to socket handlers so that incoming messages can be routed by
 * their command.
 */
using System;
using System.Collections.Generic;
using welbeTra.Core.Handlers;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Network.WS.Abstractions;


namespace welbeTra.Core.Common.Network.WS.Services
{
    internal class HandlerLocatorService: IHandlerLocatorService
    {
        public void RegisterHandler<THandler>(string command, THandler handler)
            where THandler : BaseSocketHandler
        {
            // Registering the same command twice keeps the first handler, and the later one is
            // dropped without any error.
            if (!_internalHandlers.ContainsKey(command))
            {
                _internalHandlers.Add(command, handler);
            }
        }

        public BaseSocketHandler Resolve(string command)
        {
            try
            {
                _internalHandlers.TryGetValue(command, out BaseSocketHandler handler);
                // For an unknown command, handler keeps its default value of null, so callers must
                // check for null.
                return handler;
            }
            catch (KeyNotFoundException)
            {
                throw new Exception(command);
            }
        }

        private readonly IDictionary<string, BaseSocketHandler> _internalHandlers =
            new Dictionary<string, BaseSocketHandler>();
    }
}
