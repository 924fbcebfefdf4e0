/*
 * Minimal service locator. Register stores a factory per service type. ResolveInstance creates a
 * new object on each call. ResolveStatic keeps the first object it creates per requested type and
 * returns it from then on.
 */
using System;
using System.Collections.Concurrent;

namespace TELVILIO.Utils
{
    /// <summary>
    /// Resolves the services that the caller registers with their implementations.
    /// </summary>
    public static class IoC
    {
        private static ConcurrentDictionary<Type, Func<object>> Registrations = new ConcurrentDictionary<Type, Func<object>>();
        private static ConcurrentDictionary<Type, object> StaticInstances = new ConcurrentDictionary<Type, object>();

        public static void Register<TService, TImplementation>() where TImplementation : TService, new()
        {
            // A later Register for the same service replaces the factory, but an instance
            // ResolveStatic has already cached is not replaced.
            Registrations[typeof(TService)] = () => new TImplementation();
        }

        public static bool IsRegistered<T>()
        {
            return Registrations.ContainsKey(typeof(T));
        }

        public static T ResolveInstance<T>()
        {
            Func<object> create;
            // An unregistered type throws InvalidOperationException naming the type's full name.
            if (!Registrations.TryGetValue(typeof(T), out create))
                throw new InvalidOperationException(string.Format("{0} is not registered.", typeof(T).FullName));

            return (T)create();
        }

        public static T ResolveStatic<T>()
        {
            // Under concurrent calls GetOrAdd may run the factory more than once, but only one
            // result is stored and returned.
            return (T)StaticInstances.GetOrAdd(typeof(T), type => ResolveInstance<T>());
        }
    }
}
