namespace NormeRex
{
    using System;
    using NormeRex.PlugIns;
    using Unity;
    using Unity.Lifetime;

    /// <summary>
    /// The container the programs derive their own from, over a Unity container. Each container
    /// registers itself as IDependencyContainer, so a service that takes the container gets the
    /// one it is resolved from. A type that is not registered but can be built is built. It is reached from the
    /// plug-in proxies the proxy factory makes in their own application domain (AnalysisPlugInProxy is given
    /// the container), so it is passed there by reference.
    /// </summary>
    public class DependencyContainer : MarshalByRefObject, IDependencyContainer
    {
        private readonly IUnityContainer container;

        public DependencyContainer()
            : this(new UnityContainer())
        {
        }

        private DependencyContainer(IUnityContainer container)
        {
            this.container = container;

            // Externally controlled, so disposing the Unity container does not dispose this
            // object again.
            this.container.RegisterInstance(typeof(IDependencyContainer), null, this, new ExternallyControlledLifetimeManager());
        }

        public T Resolve<T>()
        {
            return this.Resolve<T>(null);
        }

        public T Resolve<T>(string name)
        {
            try
            {
                return (T)this.container.Resolve(typeof(T), name);
            }
            catch (ResolutionFailedException exception)
            {
                // The cause, such as a missing registration or an exception thrown by a
                // constructor, becomes the inner exception.
                throw new MissingDependencyException($"{typeof(T)} could not be resolved.", exception.InnerException ?? exception);
            }
        }

        public T ResolveOrDefault<T>()
        {
            return this.IsRegistered<T>() ? this.Resolve<T>() : default(T);
        }

        public T ResolveOrCreate<T>(Func<IDependencyContainer, T> factory)
        {
            if (this.IsRegistered<T>())
            {
                return this.Resolve<T>();
            }

            T instance = factory(this);
            this.RegisterInstance(instance);
            return instance;
        }

        public bool IsRegistered<T>()
        {
            return this.IsRegistered<T>(null);
        }

        public bool IsRegistered<T>(string name)
        {
            return this.container.IsRegistered(typeof(T), name);
        }

        public void RegisterInstance<T>(T instance)
        {
            this.RegisterInstance(typeof(T), instance);
        }

        public void RegisterInstance(Type type, object instance)
        {
            this.container.RegisterInstance(type, null, instance, new ContainerControlledLifetimeManager());
        }

        public void RegisterSingleton<T>()
        {
            this.container.RegisterType(typeof(T), typeof(T), null, new ContainerControlledLifetimeManager());
        }

        public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom
        {
            this.RegisterSingleton<TFrom, TTo>(null);
        }

        public void RegisterSingleton<TFrom, TTo>(string name) where TTo : TFrom
        {
            this.container.RegisterType(typeof(TFrom), typeof(TTo), name, new ContainerControlledLifetimeManager());
        }

        public void RegisterType<T>(TypeLifetimes lifetime)
        {
            this.container.RegisterType(typeof(T), typeof(T), null, CreateLifetimeManager(lifetime));
        }

        public void RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            this.container.RegisterType(typeof(TFrom), typeof(TTo), null, new TransientLifetimeManager());
        }

        public void RegisterType<TFrom, TTo>(TypeLifetimes lifetime) where TTo : TFrom
        {
            this.container.RegisterType(typeof(TFrom), typeof(TTo), null, CreateLifetimeManager(lifetime));
        }

        public void RegisterFactory<T>(Func<IDependencyContainer, T> factory)
        {
            this.RegisterFactory(factory, new TransientLifetimeManager());
        }

        public void RegisterFactory<T>(Func<IDependencyContainer, T> factory, FactoryLifetimes lifetime)
        {
            this.RegisterFactory(factory, CreateLifetimeManager(lifetime));
        }

        public void RegisterFactory<T, TFactory>(Func<TFactory, T> factory, FactoryLifetimes lifetime)
        {
            this.RegisterFactory<T>(c => factory(c.Resolve<TFactory>()), lifetime);
        }

        public IDependencyContainer CreateChildContainer()
        {
            return new DependencyContainer(this.container.CreateChildContainer());
        }

        public virtual void Dispose()
        {
            this.container.Dispose();
        }

        private void RegisterFactory<T>(Func<IDependencyContainer, T> factory, IFactoryLifetimeManager lifetimeManager)
        {
            // The factory gets the container the service is resolved from, which can be a child
            // of this one.
            this.container.RegisterFactory(
                typeof(T),
                null,
                (unityContainer, type, name) => factory((IDependencyContainer)unityContainer.Resolve(typeof(IDependencyContainer), null)),
                lifetimeManager);
        }

        private static ITypeLifetimeManager CreateLifetimeManager(TypeLifetimes lifetime)
        {
            switch (lifetime)
            {
                case TypeLifetimes.PerResolve:
                    return new PerResolveLifetimeManager();
                case TypeLifetimes.Container:
                    return new ContainerControlledLifetimeManager();
                case TypeLifetimes.Hierarchy:
                    return new HierarchicalLifetimeManager();
                default:
                    throw new ArgumentOutOfRangeException(nameof(lifetime), lifetime, null);
            }
        }

        private static IFactoryLifetimeManager CreateLifetimeManager(FactoryLifetimes lifetime)
        {
            switch (lifetime)
            {
                case FactoryLifetimes.Singleton:
                    return new SingletonLifetimeManager();
                case FactoryLifetimes.Container:
                    return new ContainerControlledLifetimeManager();
                case FactoryLifetimes.Hierarchy:
                    return new HierarchicalLifetimeManager();
                default:
                    throw new ArgumentOutOfRangeException(nameof(lifetime), lifetime, null);
            }
        }
    }
}
