using System;
using System.Collections.Concurrent;

namespace VMControls.Interface
{
    /// <summary>
    /// Process-wide service locator: the program registers one instance per service type, and
    /// Get returns it, or null when none is registered.
    /// </summary>
    public static class Ioc
    {
        private static readonly ConcurrentDictionary<Type, object> services = new ConcurrentDictionary<Type, object>();

        public static void Register<T>(T instance) where T : class
        {
            services[typeof(T)] = instance;
        }

        public static T Get<T>() where T : class
        {
            object instance;
            return services.TryGetValue(typeof(T), out instance) ? instance as T : null;
        }
    }
}
