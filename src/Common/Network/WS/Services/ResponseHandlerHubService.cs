/*
 * Takes messages from the broker and dispatches them to command handlers on one background
 * consumer loop. MessageReceived only adds to a blocking queue. Run's loop takes each message,
 * skips null messages, responses and commands that have no handler, and awaits the matching
 * handler before it takes the next message. The loop starts in the constructor. Stop cancels the
 * current token so the loop exits at its next take, and Start creates a new token and chains a
 * fresh loop after the old task. Messages that arrive while the hub is stopped stay queued until
 * processing resumes.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Network.WS.Abstractions;
using welbeTra.Core.Common.Network.Rest.Extensions;
using welbeTra.Core.Common.Network.Rest.Models.Server;


namespace welbeTra.Core.Common.Network.WS.Services
{
    internal class ResponseHandlerHubService : INotificationObserver, IResponseHandlerHubService
    {
        private readonly ILoggerService _loggerService;

        private readonly IHandlerLocatorService _handlerLocatorService;

        /// <summary>
        /// Unbounded queue shared by MessageReceived and the consumer loop. Nothing in this class
        /// marks it complete, so the loop ends only through cancellation.
        /// </summary>
        private readonly BlockingCollection<ServerResponseData> _messageQueue = new BlockingCollection<ServerResponseData>();

        private CancellationTokenSource _stopSource = new CancellationTokenSource();

        private Task _loopTask;

        /// <summary>
        /// Starts as true because the constructor launches the loop at once.
        /// </summary>
        public bool IsProccessing { get; private set; } = true;

        public ResponseHandlerHubService(ILoggerService iLoggerService,
                                         IHandlerLocatorService iHandlerLocatorService)
        {
            _loggerService = iLoggerService;
            _handlerLocatorService = iHandlerLocatorService;

            _loopTask = Run();
        }

        /// <summary>
        /// Flips the flag and signals the running loop to stop taking messages.
        /// </summary>
        public void Stop()
        {
            if (IsProccessing)
            {
                IsProccessing = !IsProccessing;
                _stopSource.Cancel();
            }
        }

        public void Start()
        {
            if (!IsProccessing)
            {
                IsProccessing = !IsProccessing;
                _stopSource = new CancellationTokenSource();
                // Start after Stop launches the next loop only once the previous one has ended, so
                // a single consumer takes messages at a time.
                _loopTask = _loopTask.ContinueWith(_ => Run(), TaskScheduler.Default).Unwrap();
            }
        }

        public void MessageReceived(ServerResponseData message)
        {
            try
            {
                // Add throws only after adding has been completed or the collection has been
                // disposed. In that case the exception is logged and the message is lost.
                _messageQueue.Add(message);
            }
            catch (Exception ex)
            {
                _loggerService.LogException(ex);
            }
        }

        public Task Run()
        {
            // The token is read before Task.Run, so a later Start that replaces _stopSource does
            // not affect a loop that is already running.
            var token = _stopSource.Token;
            return Task.Run(async () =>
                                {
                                    while (!_messageQueue.IsCompleted)
                                    {
                                        ServerResponseData messageResponse;
                                        try
                                        {
                                            // Take blocks a thread-pool thread until a message
                                            // arrives or the token is cancelled. Cancelling ends
                                            // the loop and leaves any queued messages in place.
                                            messageResponse = _messageQueue.Take(token);
                                        }
                                        catch (OperationCanceledException)
                                        {
                                            break;
                                        }

                                        try
                                        {
                                            // The returned task is awaited, so handlers run one
                                            // at a time and their exceptions reach this catch.
                                            await HandleMessageResponse(messageResponse);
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
            // Null messages and those for which IsResponse() holds are not routed. Only the
            // remaining messages are looked up by their command.
            if (messageResponse == null || messageResponse.IsResponse())
            {
                return;
            }

            var handler = _handlerLocatorService.Resolve(messageResponse.Command);

            // No handler is registered for this command, so the message is dropped without
            // logging.
            if (handler == null)
            {
                return;
            }

            await handler.HandleMessageAsync(messageResponse);
        }
    }
}
