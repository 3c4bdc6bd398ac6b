using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.ControlCore
{
    /// <summary>
    /// C/S and B/S Control Help
    /// </summary>
    public static class ControlHelper
    {
        /// <summary>
        /// The GetForegroundWindow function returns a handle to the foreground window.
        /// </summary>
        /// <returns></returns>
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// 类似于document object model (DOM)
        /// </summary>
        /// <param name="hwnd"></param>
        /// <returns></returns>
        private static Window GetWindowFromHwnd(IntPtr hwnd)
        {
            // Needs a handle owned by a WPF HwndSource in this process, and its root visual must
            // be a Window, otherwise this throws.
            var hwndSrc = HwndSource.FromHwnd(hwnd);
            var rootVisual = hwndSrc.RootVisual;
            return (Window)rootVisual;
        }

        /// <summary>
        /// Returns the application's main window, not the foreground window.
        /// </summary>
        public static Window GetTopWindow()
        {
            return Application.Current.MainWindow;
        }
    }
}
