/*
 * The main window is paired with a tray icon. Minimizing shows the icon with a balloon tip,
 * maximizing hides it, and double-clicking the icon or choosing open from its menu returns the
 * window to normal state. A click with any mouse button on the icon opens the NotifierContextMenu
 * resource. Window moves and resizes are forwarded to static handlers on
 * WindowEventbindingViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Reflection;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.WPF
{
    public partial class Shell
    {
        /// <summary>
        /// Static, so it is created once per process and is shared by every Shell instance.
        /// </summary>
        private static readonly NotifyIcon icon = new NotifyIcon();

        public Shell()
        {
            InitializeComponent();

            // Uses the icon associated with the running executable.
            icon.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
            icon.Text = "VelnoVio";
            icon.DoubleClick +=
                delegate
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    WindowState = WindowState.Normal;
                    Activate();
                    Show();
                };
            icon.MouseClick += icon_MouseClick;
            // Every way out (closing the window, or Exit from the header) ends the process, and
            // the icon leaves the tray with it.
            AppDomain.CurrentDomain.ProcessExit += delegate { icon.Dispose(); };
            LocationChanged += WindowEventbindingViewModel.WindowPositionChanged;
            SizeChanged += WindowEventbindingViewModel.WindowSizeChanged;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            if (WindowState == WindowState.Minimized)
            {
                if (icon != null)
                {
                    icon.Visible = true;
                    icon.BalloonTipText = "VelnoVio is still running";
                    icon.ShowBalloonTip(2000);
                }
            }
            // Returning to Normal leaves the icon's visibility unchanged; only maximizing hides
            // it.
            if (WindowState == WindowState.Maximized)
            {
                //hide notify icon
                icon.Visible = false;
            }
        }

        private void icon_MouseClick(object sender, MouseEventArgs e)
        {
            var menu = (System.Windows.Controls.ContextMenu)FindResource("NotifierContextMenu");
            menu.IsOpen = true;

        }

        private void Click_open(object sender, RoutedEventArgs e)
        {
            this.Activate();
            this.WindowState = WindowState.Normal;
            this.ShowInTaskbar = true;
            this.Show();
        }

        private void Click_close(object sender, RoutedEventArgs e)
        {
            this.Activate();
            this.WindowState = WindowState.Normal;
            this.ShowInTaskbar = true;
            this.Show();
            this.Close();
        }
    }
}
