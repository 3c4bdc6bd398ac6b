/*
 * Code-behind for a publication details page that decides where to return when the user goes back.
 * It creates its own PublicationInfoPageViewModel as DataContext and uses the Prism region manager
 * to navigate MainRegion either to MyPublication or to ContentPage.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.ViewModels;
using Microsoft.Practices.Prism.Regions;
using NavigationParameters = Microsoft.Practices.Prism.Regions.NavigationParameters;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for PublicaitonInfoPage.xaml
    /// </summary>
    public partial class PublicaitonInfoPage : UserControl
    {
        public PublicaitonInfoPage()
        {
            InitializeComponent();
            this.DataContext = new PublicationInfoPageViewModel();
        }

        private void GotoBack(object sender, RoutedEventArgs e)
        {
            var details = this.DataContext as PublicationInfoPageViewModel;
            // A publication that is still downloading returns to MyPublication, and so does a page
            // that was reached from PublicationPage.
            if (details != null && details.Publication.IsDownloading)
            {
                var service = ServiceFactory.GetService<IRegionManager>();
                service.RequestNavigate("MainRegion", new Uri("MyPublication", UriKind.Relative));
            }
            else if (details.NavigateFrom == "PublicationPage")
            {
                var service = ServiceFactory.GetService<IRegionManager>();
                service.RequestNavigate("MainRegion", new Uri("MyPublication", UriKind.Relative));
            }
            else
            {
                // In every other case the content view opens for the same book with a history-type
                // NavigationRecord at TOC entry 1.
                const int tocId = 1;
                NavigationRecord navigationRecord = new NavigationRecord()
                {
                    BookId = details.Publication.BookId,
                    TOCId = tocId,
                    Type = NavigationType.History
                };

                // ContentPage receives the publication view model and the record under the exact
                // keys "publicationviewModel" and "navigationRecord".
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("publicationviewModel", details.Publication);
                parameters.Add("navigationRecord", navigationRecord);
                var service = ServiceFactory.GetService<IRegionManager>();
                service.RequestNavigate("MainRegion", new Uri("ContentPage", UriKind.Relative), parameters);
            }
        }
    }
}
