using System;
using System.Threading;
using System.Windows;

namespace ZalsaRen.Red.WPF
{
    /// <summary>
    /// Allows one running copy per machine and working directory by using a named system event that
    /// a later launch signals.
    /// </summary>
    class SingleInstance
    {
        static internal void Check(string name, Application app)
        {
            EventWaitHandle eventWaitHandle = null;
            // Backslashes are replaced because they are not allowed in event names except as a
            // namespace prefix. For example, PC1 running from C:\App gives "PC1-C:-App-Velnovio".
            string eventWaitHandleName = Environment.MachineName + "-" + Environment.CurrentDirectory.Replace('\\', '-') + "-" + name;
            try
            {
                try
                {
                    // Opening succeeds only if another copy already created the event. That copy
                    // is signalled and this process exits.
                    eventWaitHandle = EventWaitHandle.OpenExisting(eventWaitHandleName);
                    eventWaitHandle.Set();
                    Environment.Exit(0);
                }
                catch (Exception)
                {
                    using (EventWaitHandle ownEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, eventWaitHandleName, out bool createdNew))
                    {
                        // A copy started at the same moment may have created the event since the
                        // open failed; that copy is signalled and this process exits.
                        if (!createdNew)
                        {
                            ownEventWaitHandle.Set();
                            Environment.Exit(0);
                        }
                        // A timeout of -1 waits forever. Because executeOnlyOnce is false, every
                        // later launch fires the callback again.
                        ThreadPool.RegisterWaitForSingleObject(ownEventWaitHandle, ActivateMainWindow, app, -1, false);
                    }
                }
            }
            finally
            {
                if (eventWaitHandle != null)
                {
                    eventWaitHandle.Dispose();
                }
            }
        }

        private static void ActivateMainWindow(object state, bool timedOut)
        {
            var app = (Application)state;
            // The callback runs on a thread-pool thread, so window calls are marshalled onto the
            // UI dispatcher.
            app.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    Application.Current.MainWindow.Activate();
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.WindowState =
                        WindowState.Normal;
                    Application.Current.MainWindow.BringIntoView();
                }),
                null);
        }
    }
}
