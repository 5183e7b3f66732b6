using System;

namespace NormeRex.PlugIns
{
    /// <summary>
    /// The container that services are registered in and resolved from. A child container sees
    /// the registrations of its parents; what is registered in the child stays in the child.
    /// </summary>
    public interface IDependencyContainer : IDisposable
    {
        T Resolve<T>();

        T Resolve<T>(string name);

        /// <summary>
        /// The registered service, or the default of T when none is registered.
        /// </summary>
        T ResolveOrDefault<T>();

        /// <summary>
        /// The registered service; when none is registered, the factory creates one and it is
        /// registered as the instance of T.
        /// </summary>
        T ResolveOrCreate<T>(Func<IDependencyContainer, T> factory);

        bool IsRegistered<T>();

        bool IsRegistered<T>(string name);

        void RegisterInstance<T>(T instance);

        void RegisterInstance(Type type, object instance);

        void RegisterSingleton<T>();

        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;

        void RegisterSingleton<TFrom, TTo>(string name) where TTo : TFrom;

        void RegisterType<T>(TypeLifetimes lifetime);

        /// <summary>
        /// Each resolve creates a new instance.
        /// </summary>
        void RegisterType<TFrom, TTo>() where TTo : TFrom;

        void RegisterType<TFrom, TTo>(TypeLifetimes lifetime) where TTo : TFrom;

        /// <summary>
        /// The factory runs on each resolve.
        /// </summary>
        void RegisterFactory<T>(Func<IDependencyContainer, T> factory);

        void RegisterFactory<T>(Func<IDependencyContainer, T> factory, FactoryLifetimes lifetime);

        /// <summary>
        /// The factory gets the resolved TFactory to create T with.
        /// </summary>
        void RegisterFactory<T, TFactory>(Func<TFactory, T> factory, FactoryLifetimes lifetime);

        IDependencyContainer CreateChildContainer();
    }
}
