/*
 * Parses raw socket message text into ServerResponseData and passes each parsed message to every
 * registered observer. Text that cannot be parsed is logged and dropped, so observers only see
 * messages that deserialized. Observers are held in a set, so registering the same observer twice
 * has no extra effect.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Network.WS.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;


namespace welbeTra.Core.Common.Network.WS.Services
{
    internal class MessageBrokerService : IMessageBrokerService, INotificationObservableService
    {
        private readonly HashSet<INotificationObserver> _observers;

        private readonly ILoggerService _loggerSerivce;

        public MessageBrokerService(ILoggerService loggerSerivce)
        {
            _loggerSerivce = loggerSerivce;
            _observers = new HashSet<INotificationObserver>();
        }

        public void ProcessMessage(string message)
        {
            var messageNetwork = DeserializeObject(message);

            // A null result covers both a parse failure and input that deserializes to null, such
            // as the JSON literal null. In either case no observer is called.
            if (messageNetwork == null) return;

            // Observers are called one after another on the caller's thread. A HashSet gives them
            // no defined order.
            foreach (var observer in _observers)
            {
                observer.MessageReceived(messageNetwork);
            }
        }

        private ServerResponseData DeserializeObject(string message)
        {
            try
            {
                return JsonConvert.DeserializeObject<ServerResponseData>(message);
            }
            catch (Exception ex)
            {
                _loggerSerivce.LogException(ex);
                return null;
            }
        }

        public void SetObserver(INotificationObserver observer)
        {
            _observers.Add(observer);
        }

        public void RemoveObserver(INotificationObserver observer)
        {
            _observers.Remove(observer);
        }
    }
}
