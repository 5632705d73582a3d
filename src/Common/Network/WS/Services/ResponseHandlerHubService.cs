using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Network.WS.Abstractions;
using welbeTra.Core.Common.Network.Rest.Extensions;
using welbeTra.Core.Common.Network.Rest.Models.Server;


namespace welbeTra.Core.Common.Network.WS.Services
{
    /// <summary>
    /// Queues incoming messages and handles them one at a time on a background loop that starts
    /// when the service is constructed.
    /// </summary>
    internal class ResponseHandlerHubService : INotificationObserver, IResponseHandlerHubService
    {
        private readonly ILoggerService _loggerService;

        private readonly IHandlerLocatorService _handlerLocatorService;

        private readonly BlockingCollection<ServerResponseData> _messageQueue = new BlockingCollection<ServerResponseData>();

        /// <summary>
        /// Starts true because the constructor already launches the loop.
        /// </summary>
        public bool IsProccessing { get; private set; } = true;

        public ResponseHandlerHubService(ILoggerService iLoggerService,
                                         IHandlerLocatorService iHandlerLocatorService)
        {
            _loggerService = iLoggerService;
            _handlerLocatorService = iHandlerLocatorService;

            Run();
        }

        /// <summary>
        /// Only flips the flag. The running loop does not read it, so messages keep being processed
        /// after Stop.
        /// </summary>
        public void Stop()
        {
            if (IsProccessing)
            {
                IsProccessing = !IsProccessing;
            }
        }

        public void Start()
        {
            if (!IsProccessing)
            {
                IsProccessing = !IsProccessing;
                // Start after Stop launches another loop on the same queue, so two consumers may
                // then take messages concurrently.
                Run();
            }
        }

        public void MessageReceived(ServerResponseData message)
        {
            try
            {
                // Add throws once the queue is marked complete; that case is logged and the
                // message is dropped.
                _messageQueue.Add(message);
            }
            catch (Exception ex)
            {
                _loggerService.LogException(ex);
            }
        }

        public Task Run()
        {
            return Task.Run(() =>
                                {
                                    while (!_messageQueue.IsCompleted)
                                    {
                                        // Blocks a thread-pool thread until a message arrives.
                                        var messageResponse = _messageQueue.Take();

                                        try
                                        {
                                            // The returned task is not awaited, so the loop moves
                                            // on as soon as the handler reaches its first await.
                                            // Handlers can overlap, and their asynchronous
                                            // exceptions never reach this catch.
                                            HandleMessageResponse(messageResponse);
                                        }
                                        catch (Exception ex)
                                        {
                                            _loggerService.LogException(ex);
                                        }
                                    }
                                });
        }

        private async Task HandleMessageResponse(ServerResponseData messageResponse)
        {
            // Replies to client requests are skipped here; only server-initiated commands go to
            // handlers.
            if (messageResponse == null || messageResponse.IsResponse())
            {
                return;
            }

            var handler = _handlerLocatorService.Resolve(messageResponse.Command);

            // Commands with no registered handler are silently ignored.
            if (handler == null)
            {
                return;
            }

            await handler.HandleMessageAsync(messageResponse);
        }
    }
}
