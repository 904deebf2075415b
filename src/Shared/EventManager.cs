using System;
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// Publishes the program's events to the handlers registered under their names, in the order of
    /// registration.
    /// </summary>
    public static class EventManager
    {
        private static readonly Dictionary<string, List<EventHandler>> handlers = new Dictionary<string, List<EventHandler>>();

        public static void Register(List<string> eventNames, EventHandler handler)
        {
            lock (handlers)
            {
                foreach (string eventName in eventNames)
                {
                    if (!handlers.TryGetValue(eventName, out List<EventHandler> eventHandlers))
                    {
                        handlers[eventName] = eventHandlers = new List<EventHandler>();
                    }
                    eventHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Removes one registration of the handler under each name.
        /// </summary>
        public static void Unregister(List<string> eventNames, EventHandler handler)
        {
            lock (handlers)
            {
                foreach (string eventName in eventNames)
                {
                    if (handlers.TryGetValue(eventName, out List<EventHandler> eventHandlers))
                    {
                        eventHandlers.Remove(handler);
                    }
                }
            }
        }

        /// <summary>
        /// Calls the handlers outside the lock, so that a handler may register or raise in turn.
        /// </summary>
        public static void RaiseEvent(object sender, BaseEventArgs e)
        {
            EventHandler[] eventHandlers;
            lock (handlers)
            {
                if (!handlers.TryGetValue(e.EventName, out List<EventHandler> registered))
                {
                    return;
                }
                eventHandlers = registered.ToArray();
            }
            foreach (EventHandler handler in eventHandlers)
            {
                handler(sender, e);
            }
        }
    }
}
