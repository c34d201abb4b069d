/*
 * Keeps one factory per interface type in a shared dictionary that every method locks. Resolve
 * looks up the factory under the lock but calls it outside, so a constructor never runs while the
 * lock is held.
 */
using System;
using System.Collections.Generic;

namespace Valrolor.DriveManager.Service
{
    /// <summary>
    /// Resolves the services App registers: Register gives a new instance on each Resolve,
    /// RegisterSingleton the same instance every time.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Keyed by the interface type; registering the same interface again replaces the earlier
        /// factory.
        /// </summary>
        private static readonly Dictionary<Type, Func<object>> services = new Dictionary<Type, Func<object>>();

        public static void Register<TInterface, TImplementation>() where TImplementation : TInterface, new()
        {
            lock (services)
                services[typeof(TInterface)] = () => new TImplementation();
        }

        public static void RegisterSingleton<TInterface, TImplementation>() where TImplementation : TInterface, new()
        {
            // Lazy builds the instance on the first Resolve, not at registration.
            Lazy<TImplementation> instance = new Lazy<TImplementation>(() => new TImplementation());
            lock (services)
                services[typeof(TInterface)] = () => instance.Value;
        }

        public static T Resolve<T>()
        {
            Func<object> create;
            lock (services)
            {
                if (!services.TryGetValue(typeof(T), out create))
                    throw new InvalidOperationException(typeof(T).Name + " is not registered");
            }
            return (T)create();
        }
    }
}
