/*
 * Starts the WPF application: it exits if another copy is already running, raises the outbound
 * connection limit, runs the Prism bootstrapper, and then turns any unhandled UI-thread exception
 * into a generic error notification.
 */
using System.Net;
using System.Windows;
using System.Windows.Threading;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Notification;

namespace ZalsaRen.Red.WPF
{
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // This runs before the bootstrapper, so a second copy exits before any container or
            // window is built.
            SingleInstance.Check("Velnovio", this);
            ServicePointManager.DefaultConnectionLimit = 20;

            var bootstrapper = new Bootstrapper();
            bootstrapper.Run();
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            string message = "An error has occurred in the LN Red App. For help please contact customer support";

            ServiceFactory.GetService<INotificationService>().Error(message, null, null);
            // Marking the exception handled keeps the application running.
            e.Handled = true;
        }

    }
}
