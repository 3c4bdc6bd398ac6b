/*
 * Modal window listing a group's publications, bound to the shared publications page view model.
 * Choosing a title that is not linked, opening one through a card button, or asking for a title's
 * info closes the window and then sets IsGroupExpand to true; any other close leaves it false
 * through the Closed handler. A non-linked title opens by navigating the main region to the
 * content page, passing the publication under the key publicationviewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.ViewModels;
using Microsoft.Practices.Prism.Regions;
using ZalsaRen.Red.WPF.Module.Infrastructure;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for GroupExpand.xaml
    /// </summary>
    public partial class GroupExpand : WindowBase
    {
        public GroupExpand()
        {
            InitializeComponent();
            DataContext = MainViewModel.Instance.PublicationsPageViewModelInstance;
            this.Closed += GroupExpand_Closed;
        }

        private void GroupExpand_Closed(object sender, EventArgs e)
        {
            var viewModel = MainViewModel.Instance.PublicationsPageViewModelInstance;
            viewModel.IsGroupExpand = false;
        }
        private void HorizontalList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;

            if (scrollViewer != null)
            {
                // A positive Delta (wheel turned away from the user) scrolls one line left; zero
                // or a negative Delta scrolls one line right.
                if (e.Delta > 0)
                {
                    scrollViewer.LineLeft();
                }
                else
                {
                    scrollViewer.LineRight();
                }
            }
            // Marked handled even when the sender is not a ScrollViewer, so the wheel never
            // reaches outer scroll handling.
            e.Handled = true;
        }

        private void BookList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var item = e.AddedItems[0] as PublicationViewModel;
                if (item != null)
                {
                    (sender as ListBox).SelectedItem = null;
                    if (item.PublicationStatus != PublicationStatusEnum.Linked)
                    {
                        // Close raises Closed, whose handler sets IsGroupExpand to false, so the
                        // flag must be set to true after this call, not before.
                        Close();
                        var viewModel = MainViewModel.Instance.PublicationsPageViewModelInstance;
                        viewModel.IsGroupExpand = true;
                        NavigationParameters parameters = new NavigationParameters();
                        parameters.Add("publicationviewModel", item);

                        ServiceFactory.GetService<IRegionManager>().RequestNavigate("MainRegion",
                            new Uri("ContentPage", UriKind.Relative), parameters);
                    }
                }
            }
        }

        /// <summary>
        /// Open on a card does what a click on the card does: this modal window closes first, so the title opens in
        /// the main window. The button's command runs after this handler and opens the title.
        /// </summary>
        private void Card_Click(object sender, RoutedEventArgs e)
        {
            var button = e.OriginalSource as Button;
            var item = button?.DataContext as PublicationViewModel;
            // Only the card's go-to-content command closes the window, and not for titles that are
            // not yet downloaded.
            if (item != null && button.Command == item.GotoConentCommand && item.PublicationStatus != PublicationStatusEnum.NotDownLoaded)
            {
                Close();
                MainViewModel.Instance.PublicationsPageViewModelInstance.IsGroupExpand = true;
            }
        }

        private void BookInfo_Click(object sender, RoutedEventArgs e)
        {
            Close();
            var item = (sender as Button).DataContext as PublicationViewModel;
            if (item != null)
            {
                item.ShowInfo(null);
            }
            var viewModel = MainViewModel.Instance.PublicationsPageViewModelInstance;
            viewModel.IsGroupExpand = true;
        }
    }
}
