// Stands in for MvvmCross 5 (not the real library): the messenger plugin. Written from the callers
// in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        public object Sender { get; }
    }

    /// <summary>
    /// Keeps its subscription alive until disposed; disposing again does nothing.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private Action _unsubscribe;

        internal MvxSubscriptionToken(Action unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose() => Interlocked.Exchange(ref _unsubscribe, null)?.Invoke();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>
    /// Delivers a message synchronously on the publishing thread to the subscribers of its exact
    /// type, in subscription order. A subscriber that throws stops the delivery and the exception
    /// reaches the publisher.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private sealed class Subscription
        {
            public Type MessageType;
            public Action<MvxMessage> Deliver;
        }

        private readonly object _sync = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            var subscription = new Subscription { MessageType = typeof(TMessage), Deliver = m => deliveryAction((TMessage)m) };
            lock (_sync)
                _subscriptions.Add(subscription);
            return new MvxSubscriptionToken(() =>
            {
                lock (_sync)
                    _subscriptions.Remove(subscription);
            });
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            Subscription[] targets;
            lock (_sync)
                targets = _subscriptions.Where(s => s.MessageType == message.GetType()).ToArray();
            foreach (var subscription in targets)
                subscription.Deliver(message);
        }
    }
}
