// A stand-in for Prism 5 (Microsoft.Practices.Prism.UnityExtensions), written for this project.
using System;
using System.Collections.Generic;
using System.Windows;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using Unity.Lifetime;

namespace Microsoft.Practices.Prism.UnityExtensions
{
    /// <summary>
    /// Starts the application on a Unity container: container, module catalog, shell, then the modules.
    /// </summary>
    public abstract class UnityBootstrapper
    {
        /// <summary>
        /// The application's container.
        /// </summary>
        protected IUnityContainer Container { get; private set; }

        /// <summary>
        /// The modules to initialize.
        /// </summary>
        protected ModuleCatalog ModuleCatalog { get; private set; }

        /// <summary>
        /// The shell <see cref="CreateShell"/> returned.
        /// </summary>
        protected DependencyObject Shell { get; private set; }

        /// <summary>
        /// Creates the container and configures it, fills the module catalog, creates and initializes the
        /// shell, then builds each module through the container and initializes it.
        /// </summary>
        public void Run()
        {
            Container = new UnityContainer();
            ConfigureContainer();
            ModuleCatalog = new ModuleCatalog();
            ConfigureModuleCatalog();
            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }

            foreach (Type moduleType in ModuleCatalog.Modules)
            {
                ((IModule)Container.Resolve(moduleType)).Initialize();
            }
        }

        /// <summary>
        /// Registers the container itself, a single <see cref="RegionManager"/> as <see cref="IRegionManager"/>,
        /// and makes the container the current service locator.
        /// </summary>
        protected virtual void ConfigureContainer()
        {
            Container.RegisterInstance<IUnityContainer>(Container);
            Container.RegisterType<IRegionManager, RegionManager>(new ContainerControlledLifetimeManager());
            var locator = new UnityServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        /// <summary>
        /// Adds the modules to <see cref="ModuleCatalog"/>; adds none here.
        /// </summary>
        protected virtual void ConfigureModuleCatalog()
        {
        }

        /// <summary>
        /// Creates the shell window.
        /// </summary>
        /// <returns>The shell.</returns>
        protected abstract DependencyObject CreateShell();

        /// <summary>
        /// Prepares the shell after it is created; does nothing here.
        /// </summary>
        protected virtual void InitializeShell()
        {
        }
    }

    /// <summary>
    /// The service locator over the Unity container.
    /// </summary>
    internal sealed class UnityServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly IUnityContainer container;

        public UnityServiceLocatorAdapter(IUnityContainer container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return container.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return container.ResolveAll(serviceType);
        }
    }
}
