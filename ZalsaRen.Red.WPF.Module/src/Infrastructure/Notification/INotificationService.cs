using System;
using System.Threading.Tasks;
using System.Windows;
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Notification
{
    /// <summary>
    /// Service for show notification window.
    /// </summary>
    public interface INotificationService
    {
        #region methods

        /// <summary>
        /// Show error notify window.
        /// </summary>
        /// <param name="message">detail message for notify window.</param> 
        /// <param name="title">title message for notify window.</param>
        /// <param name="owner">window owner.</param>
        void Error(string message, string title = null, Window owner = null);

        /// <summary>
        /// Show info notify window.
        /// </summary>
        /// <param name="message">detail message for notify window.</param> 
        /// <param name="title">title message for notify window.</param>
        /// <param name="owner">window owner.</param>
        void Info(string message, string title = null, Window owner = null);

        /// <summary>
        /// Show a confirm notify window.
        /// </summary>
        /// <param name="message">detail message for notify window.</param> 
        /// <param name="title">title message for notify window.</param>
        /// <param name="owner">window owner.</param>
        /// <returns>true:yes false:no</returns>
        bool Confirm(string message, string title = null, Window owner = null);

        /// <summary>
        /// Show a confirm notify window.
        /// </summary>
        /// <param name="message">detail message for notify window.</param> 
        /// <param name="oKHandle">ok click event.</param> 
        /// <param name="title">title message for notify window.</param>
        /// <param name="owner">window owner.</param>
        /// <returns>true:yes false:no</returns>
        bool Confirm(string message, Func<Task> oKHandle, string title = null, Window owner = null);

        #endregion
    }
}
