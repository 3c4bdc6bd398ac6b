using System;
using System.Collections.Concurrent;

namespace ZalsaRen.Red.Common.HelpClass
{
    /// <summary>
    /// The program's one registry of services, keyed by the type they are registered as.
    /// </summary>
    public class IoCContainer
    {
        private readonly ConcurrentDictionary<Type, object> instances = new ConcurrentDictionary<Type, object>();

        /// <summary>The one container.</summary>
        public static IoCContainer Instance { get; } = new IoCContainer();

        /// <summary>
        /// Registers an instance as T, replacing any earlier one.
        /// </summary>
        public void RegisterInstance<T>(T instance)
        {
            instances[typeof(T)] = instance;
        }

        /// <summary>
        /// The instance registered as T, or null when none is.
        /// </summary>
        public T ResolveInterface<T>()
        {
            return instances.TryGetValue(typeof(T), out var instance) ? (T)instance : default(T);
        }
    }
}
