/*
 * A minimal service container: CreateBuilder makes a ServiceContext, sets it as Host.Current, runs
 * the registration callback on it and wraps it in a HostBuilder. Each registration maps a service
 * type to a factory, and a later registration for the same type replaces the earlier one. A lookup
 * invokes the factory each time and gives null for an unregistered type. Application.GetService
 * goes through whichever context is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SelneTro.DependencyInjection
{
    public interface IServiceCollection
    {
        void AddSingleton<TService>(TService instance);
        void AddSingleton<TService, TImplementation>() where TImplementation : TService;
        void AddTransient<TService>(Func<ServiceContext, TService> factory);
    }

    /// <summary>Holds the registrations and hands them out; read live, so later registrations are seen.</summary>
    public class ServiceContext : IServiceCollection
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly object _lock = new object();

        public void AddSingleton<TService>(TService instance) => Set(typeof(TService), () => instance);

        public void AddSingleton<TService, TImplementation>() where TImplementation : TService
        {
            // Lazy runs Create once, on the first lookup, so the constructor is chosen from the
            // registrations present then, not from those present at registration.
            var created = new Lazy<object>(() => Create(typeof(TImplementation)));
            Set(typeof(TService), () => created.Value);
        }

        /// <summary>
        /// The factory runs on every lookup and receives this context, so it can resolve its own
        /// dependencies.
        /// </summary>
        public void AddTransient<TService>(Func<ServiceContext, TService> factory) => Set(typeof(TService), () => factory(this));

        public T GetService<T>() => (T)(GetService(typeof(T)) ?? default(T));

        public object GetService(Type type)
        {
            Func<object> factory;
            lock (_lock)
                _factories.TryGetValue(type, out factory);
            // The factory is invoked after the lock is released, so the lock covers only the
            // dictionary read.
            return factory?.Invoke();
        }

        private void Set(Type type, Func<object> factory)
        {
            lock (_lock)
                _factories[type] = factory;
        }

        // Uses the constructor with the most parameters whose types are all registered (or the parameterless one).
        private object Create(Type type)
        {
            // Example: with constructors (A, B) and (A), if B is unregistered its argument is null
            // and (A) is tried next. A parameterless constructor always succeeds because its
            // argument array is empty. Resolving the arguments of a rejected constructor can still
            // create singletons.
            foreach (var ctor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                object[] args = ctor.GetParameters().Select(p => GetService(p.ParameterType)).ToArray();
                if (args.All(a => a != null))
                    return ctor.Invoke(args);
            }
            throw new InvalidOperationException("No usable constructor for " + type.FullName);
        }
    }

    public class HostBuilder
    {
        public HostBuilder(ServiceContext context)
        {
            ServiceContext = context;
        }

        public ServiceContext ServiceContext { get; }
    }

    public static class Host
    {
        /// <summary>The context of the last host built; Application.GetService reads it.</summary>
        public static ServiceContext Current { get; private set; }

        public static HostBuilder CreateBuilder(Action<IServiceCollection> register)
        {
            var context = new ServiceContext();
            // Current is set before the callback runs, and each later CreateBuilder replaces it.
            Current = context;
            register?.Invoke(context);
            return new HostBuilder(context);
        }
    }

    public static class ApplicationServiceExtensions
    {
        /// <summary>What the host registered for T, or default when nothing is registered.</summary>
        public static T GetService<T>(this Application application)
        {
            var context = Host.Current;
            return context == null ? default(T) : context.GetService<T>();
        }
    }
}
