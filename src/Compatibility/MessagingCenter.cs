/*
 * Offers Subscribe, Send and Unsubscribe calls that wrap the sender, and optionally one argument,
 * in a private envelope object and pass it through the shared WeakReferenceMessenger.Default, with
 * the message string as the channel token. A subscriber is reached only when both the envelope's
 * closed generic type and the token match, so the types used at send time must equal those used at
 * subscribe time. The messenger holds recipients weakly, and Unsubscribe must repeat the
 * subscribe's type arguments to remove that same registration.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;

namespace MyExams.Compatibility
{
    /// <summary>
    /// Compatibility shim for Xamarin's MessagingCenter API using CommunityToolkit.Mvvm WeakReferenceMessenger
    /// This allows the existing codebase to work without major changes while using the modern messaging system
    /// </summary>
    public static class MessagingCenter
    {
        /// <summary>
        /// The exact closed generic type is part of the routing key: Send(myPage, "Saved") with
        /// myPage typed as MainPage builds MessageEnvelope&lt;MainPage&gt;, which a
        /// Subscribe&lt;Page&gt; for "Saved" never receives.
        /// </summary>
        private class MessageEnvelope<TSender> where TSender : class
        {
            public TSender Sender { get; }
            public MessageEnvelope(TSender sender) => Sender = sender;
        }

        private class MessageEnvelopeWithArgs<TSender, TArgs> where TSender : class
        {
            public TSender Sender { get; }
            public TArgs Args { get; }
            public MessageEnvelopeWithArgs(TSender sender, TArgs args)
            {
                Sender = sender;
                Args = args;
            }
        }

        public static void Subscribe<TSender>(
            object subscriber,
            string message,
            Action<TSender> callback) where TSender : class
        {
            // The handler's first parameter is the registered recipient and is ignored; only the
            // envelope's sender reaches the callback.
            WeakReferenceMessenger.Default.Register<MessageEnvelope<TSender>, string>(
                subscriber,
                message,
                (_, m) => callback(m.Sender));
        }

        public static void Subscribe<TSender, TArgs>(
            object subscriber,
            string message,
            Action<TSender, TArgs> callback) where TSender : class
        {
            WeakReferenceMessenger.Default.Register<MessageEnvelopeWithArgs<TSender, TArgs>, string>(
                subscriber,
                message,
                (_, m) => callback(m.Sender, m.Args));
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            WeakReferenceMessenger.Default.Send(new MessageEnvelope<TSender>(sender), message);
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            WeakReferenceMessenger.Default.Send(new MessageEnvelopeWithArgs<TSender, TArgs>(sender, args), message);
        }

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class
        {
            WeakReferenceMessenger.Default.Unregister<MessageEnvelope<TSender>, string>(subscriber, message);
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class
        {
            WeakReferenceMessenger.Default.Unregister<MessageEnvelopeWithArgs<TSender, TArgs>, string>(subscriber, message);
        }
    }
}
