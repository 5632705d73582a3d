/*
 * Tests the socket request queue and the command wrapper against hand-made fakes registered in the
 * MvvmCross static container. The first test sends requests through ServerRequestQueueService,
 * whose sends land in SentMessages. It then feeds raw JSON into MessageBrokerService, which
 * forwards each message to the queue set as its observer, so a pending task completes only with
 * the reply carrying its own id. The second test wraps calls in ServerCommandWrapperService and
 * watches its IsBusyChanged events, the Log fake and the Alerts proxy. Each test clears the
 * container before registering its own services.
 */
using System.Reflection;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Common.Network.WS.Abstractions;
using welbeTra.Core.Common.Network.WS.Services;
using welbeTra.Core.Common.Services;
using welbeTra.Core.PlatformAbstractions;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// Socket requests get the reply carrying their message id (server-protocol §3), and the command
    /// wrapper keeps a screen busy while its calls run and hands their errors to the exception
    /// handler (job A11). Both share the static container, so they live in one class.
    /// </summary>
    public class NetworkTests
    {
        [Fact]
        public async Task A_socket_request_gets_the_reply_with_its_message_id_or_null_after_the_timeout()
        {
            var socket = new SentMessages();
            // The queue is built after this registration, since its sends reach the fake only
            // through the container.
            Mvx.ClearAll();
            Mvx.RegisterSingleton<ISocketAdapterService>(socket);
            var queue = new ServerRequestQueueService();
            var broker = new MessageBrokerService(new Log());
            // Without the observer, processed replies would never reach the queue and both awaits
            // below would run into their timeouts.
            broker.SetObserver(queue);

            var first = new ServerRequest("301", "1", "get_first", new object());
            var second = new ServerRequest("301", "1", "get_second", new object());
            // Neither call is awaited, so both requests are pending together and replies can be
            // delivered out of order.
            var firstReply = queue.GetResponseAsync(first, TimeSpan.FromSeconds(5));
            var secondReply = queue.GetResponseAsync(second, TimeSpan.FromSeconds(5));

            // Each request goes out as soon as GetResponseAsync is called, in call order, with its
            // Uuid as message_id.
            Assert.Equal(new[] { first.Uuid, second.Uuid }, socket.Sent.Select(m => (string)JObject.Parse(m)["message_id"]));
            broker.ProcessMessage($"{{\"message_id\":\"{second.Uuid}\",\"command\":\"get_second\",\"data\":{{}}}}");
            // A pushed message with no message_id must not complete any pending request.
            broker.ProcessMessage("{\"command\":\"update_patient\",\"data\":{}}");
            Assert.False(firstReply.IsCompleted);
            broker.ProcessMessage($"{{\"message_id\":\"{first.Uuid}\",\"command\":\"get_first\",\"data\":{{}}}}");
            Assert.Equal("get_first", (await firstReply).Command);
            Assert.Equal("get_second", (await secondReply).Command);

            // An unanswered request resolves to null after its 50 ms timeout instead of throwing.
            Assert.Null(await queue.GetResponseAsync(new ServerRequest("301", "1", "unanswered", new object()), TimeSpan.FromMilliseconds(50)));
        }

        [Fact]
        public async Task Busy_stays_on_while_wrapped_calls_run_and_their_errors_reach_the_exception_handler()
        {
            var log = new Log();
            // Every call on this interface goes to Alerts.Invoke; the cast through object below
            // reaches its Messages list.
            var user = DispatchProxy.Create<IUserInteractionService, Alerts>();
            Mvx.ClearAll();
            Mvx.RegisterSingleton<IExceptionHandlerService>(new ExceptionHandlerService(user, log));
            var wrapper = new ServerCommandWrapperService();
            var busy = new List<bool>();
            wrapper.IsBusyChanged += (sender, isBusy) => busy.Add(isBusy);

            var firstGate = new TaskCompletionSource<bool>();
            var secondGate = new TaskCompletionSource<bool>();
            var first = wrapper.ServerCommandWrapperWithBusy(async () => { await firstGate.Task; throw new InvalidOperationException("failed"); });
            var second = wrapper.ServerCommandWrapperWithBusy(() => secondGate.Task);
            // Two overlapping calls raise the busy flag once, not once per call.
            Assert.Equal(new[] { true }, busy);
            firstGate.SetResult(true);
            // The wrapped exception is caught, so awaiting the failed call does not throw.
            await first;
            // Busy stays on because the second call is still running.
            Assert.Equal(new[] { true }, busy);
            secondGate.SetResult(true);
            await second;
            Assert.Equal(new[] { true, false }, busy);
            Assert.Equal(new[] { "failed" }, log.Messages);
            Assert.Equal(new[] { "failed" }, ((Alerts)(object)user).Messages);

            // This variant logs the error but shows no alert and leaves the busy flag alone.
            await wrapper.ServerCommandWrapperParallelWithoutNotify(() => throw new InvalidOperationException("quiet"));
            Assert.Equal(new[] { "failed", "quiet" }, log.Messages);
            Assert.Equal(new[] { "failed" }, ((Alerts)(object)user).Messages);
            Assert.Equal(new[] { true, false }, busy);
        }

        private class SentMessages : ISocketAdapterService
        {
            public List<string> Sent { get; } = new List<string>();
            public string SocketVersion => "1";
            public Task<bool> SendMessageAsync(string message) { Sent.Add(message); return Task.FromResult(true); }
            public Task<bool> OpenAsync() => Task.FromResult(true);
            public Task CloseAsync() => Task.CompletedTask;
        }

        private class Log : ILoggerService
        {
            public List<string> Messages { get; } = new List<string>();
            public void LogException(Exception e) => Messages.Add(e.Message);
        }

        /// <summary>
        /// Records the message of every call on the user interaction service and answers yes.
        /// </summary>
        public class Alerts : DispatchProxy
        {
            public List<string> Messages { get; } = new List<string>();

            /// <summary>
            /// Each call must pass its text first, because args[0] is cast to string. Methods
            /// returning Task&lt;bool&gt; get a completed true, and every other method gets null.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Messages.Add((string)args[0]);
                return targetMethod.ReturnType == typeof(Task<bool>) ? Task.FromResult(true) : null;
            }
        }
    }
}
