/*
 * Shows modal MessageBoxRed dialogs for errors, info and confirmations; every public method goes
 * through Show, which returns the dialog's Result.
 */
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.Infrastructure.ControlCore;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.Notification
{
    /// <summary>
    /// Notification service
    /// </summary>
    public class NotificationService : INotificationService
    {
        /// <summary>
        /// Show error message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="owner"></param>
        public void Error(string message, string title = null, Window owner = null)
        {
            this.Show(NotifyType.Error, message, title: title, owner: owner);
        }

        /// <summary>
        /// Show info message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="owner"></param>
        public void Info(string message, string title = null, Window owner = null)
        {
            this.Show(NotifyType.Info, message, title: title, owner: owner);
        }

        /// <summary>
        /// Confirm message
        /// </summary>
        /// <param name="message"></param>
        /// <param name="title"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public bool Confirm(string message, string title = null, Window owner = null)
        {
            return this.Show(NotifyType.Confirm, message, title: title, owner: owner);
        }

        /// <summary>
        /// Confirm with edit button
        /// </summary>
        /// <param name="message"></param>
        /// <param name="oKHandle"></param>
        /// <param name="title"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public bool Confirm(string message, Func<Task> oKHandle, string title = null, Window owner = null)
        {
            return this.Show(NotifyType.Confirm, message, oKHandle: oKHandle, title: title, owner: owner);
        }

        private bool Show(NotifyType type, string message, Func<Task> oKHandle = null, string title = null, Window owner = null)
        {
            bool res = true;

            // Dispatcher.Invoke runs the dialog on the UI thread and waits, so Show blocks the
            // calling thread until the dialog closes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The title falls back to the type name, for example 'Error' for NotifyType.Error,
                // and the owner falls back to the top window.
                MessageBoxRed messageBoxRed = new MessageBoxRed(type, message)
                {
                    Title = title ?? type.ToString(),
                    Owner = owner ?? ControlHelper.GetTopWindow()
                };

                messageBoxRed.btnOK.Click += async (sender, e) =>
                {
                    // Disabling the box blocks further clicks while the optional handler is
                    // awaited.
                    messageBoxRed.IsEnabled = false;
                    // res keeps its initial true while the dialog is open, so any given handler
                    // runs. The box closes only after the handler finishes, and marking the click
                    // handled stops the event from bubbling further.
                    if (oKHandle != null && res)
                    {
                        await oKHandle();
                    }

                    messageBoxRed.Close();
                    e.Handled = true;
                };

                messageBoxRed.ShowDialog();
                // Result is read after ShowDialog returns; Error and Info discard it.
                res = messageBoxRed.Result;
            });

            return res;
        }
    }
}
