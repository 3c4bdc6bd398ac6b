// A stand-in for Prism 5 (Microsoft.Practices.Prism.Modularity), written for this project.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>
    /// A module the bootstrapper builds through the container and initializes after the shell is shown.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Starts the module.
        /// </summary>
        void Initialize();
    }

    /// <summary>
    /// The module types to load, in the order they were added.
    /// </summary>
    public class ModuleCatalog
    {
        private readonly List<Type> modules = new List<Type>();

        internal IEnumerable<Type> Modules
        {
            get { return modules; }
        }

        /// <summary>
        /// Adds a module type; it must implement <see cref="IModule"/>.
        /// </summary>
        /// <param name="moduleType">The module's type.</param>
        public void AddModule(Type moduleType)
        {
            modules.Add(moduleType);
        }
    }
}
