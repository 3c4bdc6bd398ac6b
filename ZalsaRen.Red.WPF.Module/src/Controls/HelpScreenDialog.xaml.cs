using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Newtonsoft.Json;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.JsonConvertEntity;

namespace ZalsaRen.Red.WPF.Module.Controls
{
    /// <summary>
    /// Help tips: the HelpScreen page with one set of slides. The page's close button closes the window that
    /// holds this control.
    /// </summary>
    public partial class HelpScreenDialog : UserControl
    {
        private const double SlideTopOffset = 40;
        private const double BulletBottomOffset = 30;
        private string html;
        private bool navigated;
        private HelpScreenPosition position;

        /// <summary>
        /// Builds the help tips; <see cref="CreateDialog"/> chooses the slides.
        /// </summary>
        public HelpScreenDialog()
        {
            InitializeComponent();
            // The page calls window.external.Notify, which reaches this object.
            browser.ObjectForScripting = new JsObject(OnPageNotify);
            Loaded += (sender, e) => Navigate();
        }

        /// <summary>
        /// Chooses the slides and sizes the tips.
        /// </summary>
        /// <param name="statue">0 content page, 1 annotations page, 2 publications page.</param>
        /// <param name="width">Width of the tips.</param>
        /// <param name="height">Height of the tips.</param>
        /// <returns>This control, to be placed as a window's content.</returns>
        public HelpScreenDialog CreateDialog(int statue, double width, double height)
        {
            Width = Math.Max(0, width);
            Height = Math.Max(0, height);
            position = new HelpScreenPosition
            {
                WindowsWidth = Width,
                WindowsHeight = Height,
                SlideTopOffset = SlideTopOffset,
                BulletBottomOffset = BulletBottomOffset,
                BlurBackgroundPath = string.Empty
            };
            html = HtmlTools.HelpScreenTemplateToString(statue);
            navigated = false;
            if (IsLoaded)
            {
                Navigate();
            }
            return this;
        }

        private void Navigate()
        {
            if (html != null && !navigated)
            {
                navigated = true;
                browser.NavigateToString(html);
            }
        }

        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            browser.InvokeScript("setPosition", JsonConvert.SerializeObject(position));
        }

        private void OnPageNotify(JsData data)
        {
            if (data != null && data.type == "close")
            {
                // Deferred so the page's script call returns before the window closes.
                Dispatcher.BeginInvoke(new Action(() => Window.GetWindow(this)?.Close()));
            }
        }
    }
}
