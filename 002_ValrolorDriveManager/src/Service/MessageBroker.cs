/*
 * Callback entries of message, delegate and axis sit in one list guarded by a lock. Notifying
 * collects the matching delegates under the lock and calls them after releasing it, so a callback
 * that registers or unregisters does not change the list being walked. Calls run on the notifier's
 * thread.
 */
using System;
using System.Collections.Generic;
using Valrolor.DriveManager.Model;

namespace Valrolor.DriveManager.Service
{
    /// <summary>
    /// Passes messages between view models: callbacks registered for a message run, in order of
    /// registration, when it is notified; UnRegisterAxis drops the callbacks registered for an axis.
    /// </summary>
    public class MessageBroker : IMessageBroker
    {
        /// <summary>
        /// A list rather than a dictionary, so registration order is kept and the same message may
        /// have many callbacks.
        /// </summary>
        private readonly List<KeyValuePair<string, KeyValuePair<Delegate, DriveAxis>>> callbacks = new List<KeyValuePair<string, KeyValuePair<Delegate, DriveAxis>>>();

        public void Register(string message, Delegate callback, DriveAxis axis)
        {
            lock (callbacks)
                callbacks.Add(new KeyValuePair<string, KeyValuePair<Delegate, DriveAxis>>(message, new KeyValuePair<Delegate, DriveAxis>(callback, axis)));
        }

        public void UnRegisterAxis(DriveAxis axis)
        {
            lock (callbacks)
                callbacks.RemoveAll(c => c.Value.Value == axis);
        }

        public void NotifyColleagues(string message)
        {
            NotifyColleagues(message, null);
        }

        public void NotifyColleagues(string message, Object parameter)
        {
            List<Delegate> targets = new List<Delegate>();
            lock (callbacks)
                foreach (var c in callbacks)
                    if (c.Key == message)
                        targets.Add(c.Value.Key);
            foreach (Delegate d in targets)
                d.DynamicInvoke(d.Method.GetParameters().Length == 0 ? new object[0] : new object[] { parameter });
        }
    }
}
