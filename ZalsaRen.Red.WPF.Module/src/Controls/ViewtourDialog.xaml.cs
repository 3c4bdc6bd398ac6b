using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Newtonsoft.Json;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.JsonConvertEntity;

namespace ZalsaRen.Red.WPF.Module.Controls
{
    /// <summary>
    /// The first-run tour: the Viewtour page in a browser. The page's close button raises <see cref="Closed"/>.
    /// </summary>
    public partial class ViewtourDialog : UserControl
    {
        private bool navigated;
        private bool pageLoaded;
        private ViewTourPosition position;

        /// <summary>
        /// Raised when the tour is closed from the page.
        /// </summary>
        public event Action Closed;

        /// <summary>
        /// Builds the tour; the page loads once the control is shown or sized.
        /// </summary>
        public ViewtourDialog()
        {
            InitializeComponent();
            // The page calls window.external.Notify, which reaches this object.
            browser.ObjectForScripting = new JsObject(OnPageNotify);
            Loaded += (sender, e) => Navigate();
        }

        /// <summary>
        /// Sizes the tour and tells the page its size; it may be called again whenever the window changes size.
        /// </summary>
        /// <param name="height">Height of the tour.</param>
        /// <param name="width">Width of the tour.</param>
        /// <returns>This control, to be placed as a window's content.</returns>
        public ViewtourDialog CreateDialog(double height, double width)
        {
            Height = Math.Max(0, height);
            Width = Math.Max(0, width);
            position = new ViewTourPosition { WindowsWidth = Width, WindowsHeight = Height };
            if (pageLoaded)
            {
                SendSize();
            }
            else if (IsLoaded)
            {
                Navigate();
            }
            return this;
        }

        /// <summary>
        /// Shows the tour in a maximized modal window over the main window; the window closes with the tour.
        /// </summary>
        public void Show()
        {
            Window main = Application.Current.MainWindow;
            Window host = new Window
            {
                Title = "Viewtour",
                Owner = main,
                WindowState = WindowState.Maximized,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Icon = BitmapFrame.Create(new Uri("pack://application:,,,/Assets/ZalsaRen_Logo.ico", UriKind.RelativeOrAbsolute))
            };
            Closed += () => host.Close();
            host.Content = CreateDialog(main.ActualHeight - 30d, main.ActualWidth);
            host.ShowDialog();
        }

        private void Navigate()
        {
            if (!navigated)
            {
                navigated = true;
                browser.NavigateToString(HtmlTools.ViewtourTemplateToString());
            }
        }

        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            pageLoaded = true;
            if (position != null)
            {
                SendSize();
            }
        }

        private void SendSize()
        {
            browser.InvokeScript("setSize", JsonConvert.SerializeObject(position));
        }

        private void OnPageNotify(JsData data)
        {
            if (data != null && data.type == "close")
            {
                // Deferred so the page's script call returns before the browser's window may close.
                Dispatcher.BeginInvoke(new Action(() => Closed?.Invoke()));
            }
        }
    }
}
