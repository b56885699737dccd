using System;
using System.Collections.Generic;

namespace WashAndGo.Services
{
    /// <summary>
    /// Keeps the view models that listen for application-wide messages. Subscribers are held weakly,
    /// so a subscriber's finaliser can still run and unsubscribe it.
    /// </summary>
    public class EventAggregator
    {
        private readonly List<WeakReference> _subscribers = new List<WeakReference>();

        public void Subscribe(object subscriber)
        {
            lock (_subscribers)
            {
                _subscribers.Add(new WeakReference(subscriber));
            }
        }

        public void Unsubscribe(object subscriber)
        {
            lock (_subscribers)
            {
                _subscribers.RemoveAll(reference => !reference.IsAlive || reference.Target == subscriber);
            }
        }
    }
}
