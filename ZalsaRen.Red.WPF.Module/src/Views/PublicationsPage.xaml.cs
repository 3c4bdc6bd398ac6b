/*
 * Code-behind for the page that lists publications and recent history in the Prism region
 * "MainRegion", turning list clicks into navigation requests to ContentPage, AnnotationsPage,
 * PublicationManagement or UpdatePage. Navigation data travels in NavigationParameters under fixed
 * string keys. State is shared through the singleton
 * MainViewModel.Instance.PublicationsPageViewModelInstance, whose IsGroupExpand flag decides
 * whether arriving on the page reopens the modal GroupExpand dialog or reloads data. Its static
 * EXPANDED_GROUP is cleared on leaving the page unless a window with the group dialog's name is
 * still open. Both mouse-wheel handlers turn the wheel into one-line scroll steps and stop the
 * event there.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.Properties;
using ZalsaRen.Red.WPF.Module.ViewModels;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Win32;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for PublicationsPage.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class PublicationsPage : UserControl, INavigationAware
    {
        /// <summary>
        /// Holds the help window made by the latest HelpScreen_Click; each click replaces this
        /// reference with a new window.
        /// </summary>
        public Window helpTipsWindow = null;
        /// <summary>
        /// Holds the latest GroupExpand dialog, created either when a grouped book is selected or
        /// when OnNavigatedTo finds IsGroupExpand still set.
        /// </summary>
        public GroupExpand GEWindow = null;
        public PublicationsPage()
        {
            this.InitializeComponent();

            // The assignment is queued on the dispatcher, so it runs after the constructor has
            // returned rather than during it.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.DataContext = MainViewModel.Instance.PublicationsPageViewModelInstance;
            }));
        }

        /// <summary>
        /// A positive Delta (wheel rolled away from the user) scrolls one line left; zero or
        /// negative scrolls one line right.
        /// </summary>
        private void HorizontalList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer s = sender as ScrollViewer;

            if (s != null)
            {
                if (e.Delta > 0)
                    s.LineLeft();
                else
                    s.LineRight();
            }

            e.Handled = true; //To avoid event for upper layer of parent scrollviewer
        }

        private void BookList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this handler again with no added items, and this
            // check makes that second call do nothing.
            if (e.AddedItems.Count > 0)
            {
                PublicationViewModel selectedPublicationModel = e.AddedItems[0] as PublicationViewModel;
                PublicationsPageViewModel PublicationsPageViewModelInstance = this.DataContext as PublicationsPageViewModel;
                if (selectedPublicationModel != null)
                {
                    (sender as ListBox).SelectedItem = null; //To avoid select item remain after go back from content

                    // A grouped item opens the group dialog only while the application has fewer
                    // than two windows, meaning only the main window. Otherwise, and for ungrouped
                    // items, it falls through to the navigation branch.
                    if (selectedPublicationModel.GroupDynamicInfo != null &&
                        selectedPublicationModel.GroupDynamicInfo.IsGrouped &&
                        Application.Current.Windows.Count < 2)
                    {
                        // The view model is told which group to expand before the dialog opens.
                        // ShowDialog then blocks this handler until the dialog closes.
                        PublicationsPageViewModelInstance.ExpandGroup(selectedPublicationModel);

                        GEWindow = new GroupExpand();
                        GEWindow.Owner = Application.Current.MainWindow;
                        GEWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        GEWindow.ShowDialog();
                    }
                    else
                    {
                        // Items still downloading are ignored: selection is cleared but no
                        // navigation happens.
                        if (selectedPublicationModel.PublicationStatus != PublicationStatusEnum.Downloading)
                        {
                            // Clearing the flag means that OnNavigatedTo, when this page is shown
                            // again, reloads the data instead of reopening the group dialog.
                            PublicationsPageViewModelInstance.IsGroupExpand = false;
                            var navigationParams = new NavigationParameters();
                            navigationParams.Add("publicationviewModel", selectedPublicationModel);
                            ServiceFactory
                                .GetService<IRegionManager>()
                                .RequestNavigate(
                                    "MainRegion",
                                    new Uri("ContentPage", UriKind.Relative),
                                    navigationParams);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as the horizontal handler but vertical: positive Delta scrolls up one line, zero or
        /// negative scrolls down.
        /// </summary>
        private void VerticalList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer s = sender as ScrollViewer;

            if (s != null)
            {
                if (e.Delta > 0)
                    s.LineUp();
                else
                    s.LineDown();
            }
            e.Handled = true;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Only RecentHistoryItem entries are handled; any other added item is ignored.
                if (e.AddedItems[0] is RecentHistoryItem selectedItem)
                {
                    // The history entry is matched by BookId against the loaded publications. If
                    // no book matches, or it is still downloading, nothing happens.
                    var item = MainViewModel.Instance.PublicationsPageViewModelInstance.Publications.FirstOrDefault(o => o.BookId == selectedItem.BookId);
                    if (item != null && item.PublicationStatus != PublicationStatusEnum.Downloading)
                    {
                        // The history entry's document id is turned into a TOC id. The content
                        // page then receives a History-type NavigationRecord together with the
                        // matching publication.
                        int tocID = PublicationContentUtil.Instance.GetTOCIDByDocId(selectedItem.BookId, selectedItem.DOCID);

                        NavigationRecord navigationRecord = new NavigationRecord()
                        {
                            BookId = selectedItem.BookId,
                            TOCId = tocID,
                            Type = NavigationType.History
                        };
                        var navigationParams = new NavigationParameters();
                        navigationParams.Add("navigationRecord", navigationRecord);
                        navigationParams.Add("publicationviewModel", item);

                        ServiceFactory
                            .GetService<IRegionManager>()
                            .RequestNavigate(
                                "MainRegion",
                                new Uri("ContentPage", UriKind.Relative),
                                navigationParams);
                    }
                }

            }
        }

        /// <summary>
        /// Declared async void as a Prism callback, so Prism does not wait for LoadData, and any
        /// exception from it is not returned to the caller.
        /// </summary>
        public async void OnNavigatedTo(NavigationContext navigationContext)
        {
            PublicationsPageViewModel vm = MainViewModel.Instance.PublicationsPageViewModelInstance;

            #region Project Group [Expand group window in all-books page]
            var loginPageViewModel = navigationContext.Parameters["loginPageViewModel"];
            // The parameter counts only if its ToString equals "loginPageViewModel". Arriving from
            // login clears the flag, so no group dialog opens and the data is reloaded.
            if (loginPageViewModel != null && loginPageViewModel.ToString() == "loginPageViewModel")
            {
                MainViewModel.Instance.PublicationsPageViewModelInstance.IsGroupExpand = false;
            }
            // ShowDialog blocks until the dialog closes. The flag is then read again below, so the
            // data reloads only if it is false by that time.
            if (MainViewModel.Instance.PublicationsPageViewModelInstance.IsGroupExpand)
            {
                GEWindow = new GroupExpand();
                GEWindow.Owner = Application.Current.MainWindow;
                GEWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                GEWindow.ShowDialog();
            }

            #endregion

            if (!MainViewModel.Instance.PublicationsPageViewModelInstance.IsGroupExpand)
            {
                /*************
                * Refresh the publications page data here
                *************/
                await vm.LoadData();
            }

        }

        /// <summary>
        /// Returning true makes Prism reuse this existing page instance for every navigation to it.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            PublicationsPageViewModel PublicationsPageViewModelInstance =
                MainViewModel.Instance.PublicationsPageViewModelInstance;
            bool isWindowActive = false;
            // Scans all open application windows for one named "GroupExpandWindwow". The loop does
            // not stop at the first match, but the result is the same.
            for (int i = 0; i < Application.Current.Windows.Count; i++)
            {
                if (Application.Current.Windows[i].Name == "GroupExpandWindwow")
                {
                    isWindowActive = true;
                }
            }
            // The shared expanded group is kept while that window is open and reset to null
            // otherwise.
            if (!isWindowActive)
            {
                PublicationsPageViewModel.EXPANDED_GROUP = null;
            }
        }

        private void AnnotationOrganiserButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationParameters navigationParams = new NavigationParameters();
            // AnnotationsPage receives an explicit null publication under the same key the content
            // page uses.
            navigationParams.Add("publicationviewModel", null);
            ServiceFactory
                .GetService<IRegionManager>()
                .RequestNavigate(
                    "MainRegion",
                    new Uri("AnnotationsPage", UriKind.Relative),
                    navigationParams);
        }
        private void HelpScreen_Click(object sender, RoutedEventArgs e)
        {
            // Each click builds a fresh maximized, non-resizable, topmost window hidden from the
            // taskbar. Its minimum size is taken from the main window's current actual size.
            helpTipsWindow = new Window();
            helpTipsWindow.Title = "HelpTips";
            HelpScreenDialog helpScreenDialog = new HelpScreenDialog();

            helpTipsWindow.WindowState = WindowState.Maximized;
            helpTipsWindow.ResizeMode = ResizeMode.NoResize;
            helpTipsWindow.MinHeight = Application.Current.MainWindow.ActualHeight;
            helpTipsWindow.MinWidth = Application.Current.MainWindow.ActualWidth;
            helpTipsWindow.ShowInTaskbar = false;
            // The help content is built by HelpScreenDialog from the main window's current width
            // and height.
            helpTipsWindow.Content = helpScreenDialog.CreateDialog(2, Application.Current.MainWindow.ActualWidth,
                Application.Current.MainWindow.ActualHeight);
            var uri = new Uri("pack://application:,,,/Assets/ZalsaRen_Logo.ico", UriKind.RelativeOrAbsolute);
            helpTipsWindow.Icon = BitmapFrame.Create(uri);

            helpTipsWindow.Topmost = true;
            helpTipsWindow.Show();

        }
        private void PublicationSetting_Click(object sender, RoutedEventArgs e)
        {
            // The view model comes from DataContext here, unlike OnNavigatedTo, which reads the
            // singleton directly. The whole Publications collection is passed to the management
            // page.
            PublicationsPageViewModel vm = this.DataContext as PublicationsPageViewModel;
            var navigationParams = new NavigationParameters();
            navigationParams.Add("allPublicationviewModel", vm.Publications);

            ServiceFactory
                .GetService<IRegionManager>()
                .RequestNavigate(
                    "MainRegion",
                    new Uri("PublicationManagement", UriKind.Relative),
                    navigationParams);
        }

        private void UpdateAll_Click(object sender, RoutedEventArgs e)
        {
            // Same as PublicationSetting_Click, but the publications collection is sent to
            // UpdatePage.
            PublicationsPageViewModel vm = this.DataContext as PublicationsPageViewModel;
            var navigationParams = new NavigationParameters();
            navigationParams.Add("allPublicationviewModel", vm.Publications);

            ServiceFactory
                .GetService<IRegionManager>()
                .RequestNavigate(
                    "MainRegion",
                    new Uri("UpdatePage", UriKind.Relative),
                    navigationParams);
        }

    }
}
