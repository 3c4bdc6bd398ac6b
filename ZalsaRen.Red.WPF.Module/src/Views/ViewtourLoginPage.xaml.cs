/*
 * Shows the viewtour dialog sized to the main window and, once it closes, navigates MainRegion to
 * LoginPage. Sizing happens on Loaded and again on every WindowSizeChangeEvent, which is
 * subscribed in the constructor.
 */
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Windows;
using System.Windows.Controls;
namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for ViewtourLoginPage.xaml
    /// </summary>
    public partial class ViewtourLoginPage : UserControl
    {
        /// <summary>
        /// ViewtourLoginPage
        /// </summary>
        public ViewtourLoginPage()
        {
            InitializeComponent();
            Loaded += ViewtourLoginPage_Loaded;


            IEventAggregator eventAggregator = Common.HelpClass.IoCContainer.Instance.ResolveInterface<IEventAggregator>();
            eventAggregator.GetEvent<WindowSizeChangeEvent>().Subscribe(ResizeViewTour);
        }

        private void ViewtourLoginPage_Loaded(object sender, RoutedEventArgs e)
        {
            double screenWidth = Application.Current.MainWindow.ActualWidth;
            double screenHeight = Application.Current.MainWindow.ActualHeight;

            // A handler is added every time Loaded fires, and each one requests navigation to
            // LoginPage when the dialog closes.
            viewtour.Closed += () =>
            {
                var regionMgr = ServiceFactory.GetService<IRegionManager>();
                regionMgr.RequestNavigate("MainRegion", new Uri("LoginPage", UriKind.Relative));
            };

            // Height comes first and is reduced by 30: a 1024 by 768 main window gives
            // CreateDialog(738, 1024).
            viewtour.CreateDialog(screenHeight - 30d, screenWidth);
        }


        #region Resize ViewTour
        /// <summary>
        /// The int payload is ignored; the dialog is rebuilt from the main window's current size.
        /// </summary>
        private void ResizeViewTour(int i)
        {
            double screenWidth = Application.Current.MainWindow.ActualWidth;
            double screenHeight = Application.Current.MainWindow.ActualHeight;

            viewtour.CreateDialog(screenHeight - 30d, screenWidth);
        }
        #endregion

    }
}
