// A stand-in for Prism 5 (Microsoft.Practices.Prism.PubSubEvents), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    /// <summary>
    /// Hands out one shared instance of each event type.
    /// </summary>
    public interface IEventAggregator
    {
        /// <summary>
        /// Gets the single instance of <typeparamref name="TEvent"/>, creating it on first use.
        /// </summary>
        /// <typeparam name="TEvent">The event type.</typeparam>
        /// <returns>The event instance.</returns>
        TEvent GetEvent<TEvent>() where TEvent : class, new();
    }

    /// <summary>
    /// Keeps one instance per event type.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> events = new Dictionary<Type, object>();

        /// <inheritdoc />
        public TEvent GetEvent<TEvent>() where TEvent : class, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEvent), out object existing))
                {
                    existing = new TEvent();
                    events[typeof(TEvent)] = existing;
                }

                return (TEvent)existing;
            }
        }
    }

    /// <summary>
    /// An event with a payload. Subscribers are held weakly, so subscribing does not keep them alive,
    /// and are called on the publisher's thread.
    /// </summary>
    /// <typeparam name="TPayload">Type of the payload.</typeparam>
    public class PubSubEvent<TPayload>
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        /// <summary>
        /// Adds a subscriber, held by a weak reference to its target.
        /// </summary>
        /// <param name="action">The handler to call on publish.</param>
        public void Subscribe(Action<TPayload> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            lock (subscriptions)
            {
                subscriptions.Add(new Subscription(action));
            }
        }

        /// <summary>
        /// Removes the first subscription of <paramref name="subscriber"/>, if any.
        /// </summary>
        /// <param name="subscriber">The handler that was subscribed.</param>
        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (subscriptions)
            {
                Subscription found = subscriptions.FirstOrDefault(s => s.Matches(subscriber));
                if (found != null)
                {
                    subscriptions.Remove(found);
                }
            }
        }

        /// <summary>
        /// Tells whether <paramref name="subscriber"/> is subscribed and still alive.
        /// </summary>
        /// <param name="subscriber">The handler to look for.</param>
        /// <returns>True when subscribed.</returns>
        public bool Contains(Action<TPayload> subscriber)
        {
            lock (subscriptions)
            {
                return subscriptions.Any(s => s.Matches(subscriber));
            }
        }

        /// <summary>
        /// Calls every live subscriber with <paramref name="payload"/>, dropping those whose target was collected.
        /// </summary>
        /// <param name="payload">The payload to pass.</param>
        public void Publish(TPayload payload)
        {
            var actions = new List<Action<TPayload>>();
            lock (subscriptions)
            {
                for (int i = subscriptions.Count - 1; i >= 0; i--)
                {
                    Action<TPayload> action = subscriptions[i].GetAction();
                    if (action == null)
                    {
                        subscriptions.RemoveAt(i);
                    }
                    else
                    {
                        actions.Insert(0, action);
                    }
                }
            }

            foreach (Action<TPayload> action in actions)
            {
                action(payload);
            }
        }

        /// <summary>
        /// A handler kept as its method and a weak reference to its target.
        /// </summary>
        private sealed class Subscription
        {
            private readonly MethodInfo method;
            private readonly WeakReference target;

            public Subscription(Action<TPayload> action)
            {
                method = action.Method;
                target = action.Target == null ? null : new WeakReference(action.Target);
            }

            public Action<TPayload> GetAction()
            {
                if (target == null)
                {
                    return (Action<TPayload>)method.CreateDelegate(typeof(Action<TPayload>));
                }

                object alive = target.Target;
                return alive == null ? null : (Action<TPayload>)method.CreateDelegate(typeof(Action<TPayload>), alive);
            }

            public bool Matches(Action<TPayload> action)
            {
                return action != null
                    && action.Method == method
                    && (target == null ? action.Target == null : ReferenceEquals(target.Target, action.Target));
            }
        }
    }
}
