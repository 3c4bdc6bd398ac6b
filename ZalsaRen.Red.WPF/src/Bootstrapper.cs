/*
 * Sets up the Prism/Unity startup whose overrides the base Run calls. Container setup registers
 * the platform service singletons in IoCContainer. It then blocks until GlobalAccess has
 * initialized. The shell is resolved through the service locator and shown as the main window, and
 * a single module is added to the catalog.
 */
using System.Windows;
using CommonServiceLocator;
using Unity;
using Microsoft.Practices.Prism.Modularity;
using ZalsaRen.Red.WPF.Module;
using Microsoft.Practices.Prism.UnityExtensions;
using ZalsaRen.Red.Common;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Interface;
using ZalsaRen.Red.Common.Services;
using ZalsaRen.Red.WPF.Module.Implementation;
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF
{
    internal class Bootstrapper : UnityBootstrapper
    {
        /// <summary>
        /// Create shell
        /// </summary>
        protected override DependencyObject CreateShell()
        {

            return ServiceLocator.Current.GetInstance<Shell>();
        }


        protected override void InitializeShell()
        {
            base.InitializeShell();
            // The shell becomes the application's main window before it is shown, which other code
            // reaches through Application.Current.MainWindow.
            Application.Current.MainWindow = (Window)Shell;
            Application.Current.MainWindow.Show();
        }

        protected override void ConfigureContainer()
        {
            base.ConfigureContainer();

            IoCContainer.Instance.RegisterInstance<IDevice>(new WindowsDevice());
            IoCContainer.Instance.RegisterInstance<IDirectory>(new FileDirectory());
            IoCContainer.Instance.RegisterInstance<INetwork>(new Network());
            IoCContainer.Instance.RegisterInstance<IEventAggregator>(new EventAggregator());
            // ZipFileManager receives the IDirectory registered above, so that registration must
            // come first.
            IoCContainer.Instance.RegisterInstance<IPackageFile>(
                 new ZipFileManager(IoCContainer.Instance.ResolveInterface<IDirectory>()));
            IoCContainer.Instance.RegisterInstance<ICryptogram>(new Cryptogram());
            IoCContainer.Instance.RegisterInstance<IConnectionMonitor>(new ConnectionMonitor());
            // Task.Wait blocks startup until the asynchronous Init finishes, and a failure there
            // surfaces as an AggregateException.
            GlobalAccess.Instance.Init().Wait();
        }

        protected override void ConfigureModuleCatalog()
        {
            base.ConfigureModuleCatalog();

            // The cast relies on the base bootstrapper having created a ModuleCatalog.
            var moduleCatalog = (ModuleCatalog)ModuleCatalog;
            moduleCatalog.AddModule(typeof(ModuleInit));
        }

    }
}
