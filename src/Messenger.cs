/*
 * Keeps one chained delegate per message, and Broadcast runs a message's handlers in the order
 * they were added, or does nothing if none were added.
 */
using System.Collections.Generic;

namespace FrameWatch
{
    public enum Messages
    {
        ColorChanged,
        OrientationChanged,
        NewMatchStarted,
        InputModeChanged
    }

    /// <summary>
    /// tells every listener of a message that it happened
    /// </summary>
    public static class Messenger
    {
        private static readonly Dictionary<Messages, Callback> listeners = new();

        public static void AddListener(Messages message, Callback handler)
        {
            listeners.TryGetValue(message, out var existing);
            // A first listener finds existing null, and null + handler is just handler.
            listeners[message] = existing + handler;
        }

        public static void Broadcast(Messages message)
        {
            if (listeners.TryGetValue(message, out var handler))
                handler();
        }
    }
}
