using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using Newtonsoft.Json;
using welbeTra.Core.Common.Network.WS.Abstractions;
using welbeTra.Core.Common.Network.Rest.Extensions;
using welbeTra.Core.Common.Network.Rest.Models.Server;


namespace welbeTra.Core.Common.Network.WS.Services
{
    /// <summary>
    /// Sends requests over the socket and pairs each reply that arrives through the observer
    /// callback with its request by message id.
    /// </summary>
    internal class ServerRequestQueueService : IServerRequestQueueService, INotificationObserver
    {
        private readonly ConcurrentDictionary<string, TaskCompletionSource<ServerResponseData>> _pendingRequests
            = new ConcurrentDictionary<string, TaskCompletionSource<ServerResponseData>>();

        /// <summary>
        /// Returns null when the send fails or no reply comes within the timeout; a zero timeout
        /// waits without limit. The socket is resolved on first send, so registering this observer
        /// at start-up does not create it.
        /// </summary>
        public async Task<ServerResponseData> GetResponseAsync(ServerRequest serverRequest, TimeSpan timeOut = default(TimeSpan))
        {
            var reply = new TaskCompletionSource<ServerResponseData>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pendingRequests[serverRequest.Uuid] = reply;

            try
            {
                var sent = await Mvx.Resolve<ISocketAdapterService>().SendMessageAsync(JsonConvert.SerializeObject(serverRequest))
                    .ConfigureAwait(false);
                if (!sent)
                    return null;

                var timeout = Task.Delay(timeOut == TimeSpan.Zero ? Timeout.InfiniteTimeSpan : timeOut);
                return await Task.WhenAny(reply.Task, timeout).ConfigureAwait(false) == reply.Task ? reply.Task.Result : null;
            }
            finally
            {
                _pendingRequests.TryRemove(serverRequest.Uuid, out _);
            }
        }

        /// <summary>
        /// Pushed commands and replies nobody waits for are left to the other observers.
        /// </summary>
        public void MessageReceived(ServerResponseData message)
        {
            if (message.IsResponse() && _pendingRequests.TryGetValue(message.OriginUuid, out var reply))
                reply.TrySetResult(message);
        }
    }
}
