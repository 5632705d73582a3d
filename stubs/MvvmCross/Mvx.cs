// Stands in for MvvmCross 5 (not the real library): the static IoC container and the registration
// chain App.Initialize runs on CreatableTypes(). Written from the callers in src/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform
{
    /// <summary>
    /// Service locator used all over the core. A registered interface resolves to its singleton; an
    /// unregistered concrete class (a view model, AppStart) is built anew on every resolve, with each
    /// constructor parameter resolved from the container.
    /// </summary>
    public static class Mvx
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<Type, Func<object>> Registrations = new Dictionary<Type, Func<object>>();

        public static T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
            => Register(typeof(TInterface), () => instance);

        /// <summary>
        /// The factory runs once, on the first resolve.
        /// </summary>
        public static void RegisterSingleton<TInterface>(Func<TInterface> factory) where TInterface : class
            => Register(typeof(TInterface), new LazySingleton(typeof(TInterface), factory).Get);

        /// <summary>
        /// Builds the instance now, so its constructor services must already be resolvable.
        /// </summary>
        public static void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton((TInterface)IocConstruct(typeof(TType)));

        /// <summary>
        /// Forgets every registration and singleton, so a host or test can set up again from scratch.
        /// Instances already handed out are not disposed.
        /// </summary>
        public static void ClearAll()
        {
            lock (Sync) Registrations.Clear();
        }

        internal static void Register(Type type, Func<object> resolver)
        {
            lock (Sync) Registrations[type] = resolver;
        }

        internal static object Resolve(Type type)
        {
            Func<object> resolver;
            lock (Sync) Registrations.TryGetValue(type, out resolver);
            if (resolver != null)
                return resolver();
            if (IsConstructible(type))
                return IocConstruct(type);
            throw new InvalidOperationException($"Nothing is registered for {type.FullName}.");
        }

        /// <summary>
        /// Uses the public constructor with the most parameters that can all be resolved.
        /// </summary>
        internal static object IocConstruct(Type type)
        {
            var constructors = type.GetConstructors();
            var constructor = constructors.OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            if (constructor == null)
            {
                var missing = constructors.SelectMany(c => c.GetParameters()).Select(p => p.ParameterType)
                    .Where(t => !CanResolve(t)).Distinct().Select(t => t.FullName);
                throw new InvalidOperationException($"Cannot construct {type.FullName}; unresolvable: {string.Join(", ", missing)}.");
            }
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }

        private static bool CanResolve(Type type)
        {
            lock (Sync)
                if (Registrations.ContainsKey(type))
                    return true;
            return IsConstructible(type);
        }

        private static bool IsConstructible(Type type)
            => type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string);
    }

    /// <summary>
    /// Creates its instance on the first Get and hands the same one out afterwards; one of these is
    /// shared by all interfaces of a lazily registered class. A failed creation is retried next time.
    /// </summary>
    internal sealed class LazySingleton
    {
        private readonly object _sync = new object();
        private readonly Type _type;
        private readonly Func<object> _create;
        private object _instance;
        private bool _creating;

        public LazySingleton(Type type, Func<object> create)
        {
            _type = type;
            _create = create;
        }

        public object Get()
        {
            lock (_sync)
            {
                if (_instance != null)
                    return _instance;
                // The lock is re-entrant, so a constructor that needs itself would otherwise recurse.
                if (_creating)
                    throw new InvalidOperationException($"Circular dependency while creating {_type.FullName}.");
                _creating = true;
                try { return _instance = _create(); }
                finally { _creating = false; }
            }
        }
    }
}

namespace MvvmCross.Platform.IoC
{
    /// <summary>
    /// A class together with the interfaces it will be registered under.
    /// </summary>
    public sealed class MvxTypeRegistration
    {
        internal MvxTypeRegistration(Type implementationType)
        {
            ImplementationType = implementationType;
        }

        internal Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix)
            => types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));

        public static IEnumerable<MvxTypeRegistration> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new MvxTypeRegistration(t));

        /// <summary>
        /// Every interface of a class, closed generics included, resolves to one instance of it,
        /// built on the first resolve through any of them.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<MvxTypeRegistration> registrations)
        {
            foreach (var registration in registrations)
            {
                var type = registration.ImplementationType;
                var singleton = new LazySingleton(type, () => Mvx.IocConstruct(type));
                foreach (var contract in type.GetInterfaces())
                    Mvx.Register(contract, singleton.Get);
            }
        }
    }
}
