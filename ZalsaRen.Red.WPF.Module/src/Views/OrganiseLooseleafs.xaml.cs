/*
 * Lets the user reorder the shared publication list one place at a time, then either save the new
 * order or have it rolled back on close. The constructor takes a snapshot of MainViewModel's
 * Publications. Each up or down move rebuilds that collection through ResetPublications and
 * reselects the moved item, while SelectedIndexForSort follows the list box selection. The save
 * button sends the BookIds, in their current order, to OrganiseDlsOrder and closes. OnClosing puts
 * the snapshot back whenever CanRestore holds, and closing is held back once so the CloseAnimation
 * storyboard can play first.
 */
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.WPF.Module;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.ViewModels;
using ZalsaRen.Red.WPF.Module.Views;
using ZalsaRen.Red.Common;
using ZalsaRen.Red.WPF.Module.Controls;
using Microsoft.Practices.Prism.PubSubEvents;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Practices.Prism.Regions;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for OrganiseLooseleafs.xaml
    /// </summary>
    public partial class OrganiseLooseleafs : WindowBase
    {
        /// <summary>
        /// Static, so every instance of this window shares it and it keeps its value from one
        /// opening to the next; the selection handler keeps it equal to the list box's
        /// SelectedIndex.
        /// </summary>
        private static int SelectedIndexForSort = 0;
        /// <summary>
        /// Set only in closeStoryBoard_Completed, which lets Window_Closing allow the second close
        /// request through.
        /// </summary>
        private bool closeAnimationDone;
        /// <summary>
        /// Set by the save button; together with sorted it decides CanRestore.
        /// </summary>
        private bool saved;
        /// <summary>
        /// Set as soon as any up or down move happens.
        /// </summary>
        private bool sorted;
        /// <summary>
        /// Order of Publications when the window opened, copied with ToList so that later
        /// ResetPublications calls do not change it.
        /// </summary>
        private List<PublicationViewModel> publicationsCopy;
        public OrganiseLooseleafs()
        {
            InitializeComponent();
            publicationsCopy = MainViewModel.Instance.PublicationsPageViewModelInstance.Publications.ToList();
            this.DataContext = MainViewModel.Instance;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            saved = true;
            // BookIds follow the current display order, which each move has written back into
            // Publications.
            var list = MainViewModel.Instance.PublicationsPageViewModelInstance.Publications.Select(o => o.BookId);
            AppServiceBase<PublicationUtil>.Instance.OrganiseDlsOrder(list.ToList());
            Close();
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (CanRestore)
            {
                MainViewModel.Instance.PublicationsPageViewModelInstance.ResetPublications(publicationsCopy);
            }
        }

        /// <summary>
        /// False only when the user has both moved something and saved; saving without any move
        /// still restores the snapshot, whose order is the same.
        /// </summary>
        bool CanRestore
        {
            get { return !saved || !sorted; }
        }


        private void ImageMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Index 0 has no item above it to swap with.
            if (SelectedIndexForSort == 0)
                return;
            OrganizeLooseLeafList(SelectedIndexForSort, "UP");
            // The move selects the item's new place, and SelectionChanged has already stored it.
            SelectedIndexForSort = lstOrganiseLooseLeafs.SelectedIndex;
        }

        private void ImageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The last index has no item below it to swap with.
            if (SelectedIndexForSort == lstOrganiseLooseLeafs.Items.Count - 1)
                return;
            OrganizeLooseLeafList(SelectedIndexForSort, "DOWN");
            SelectedIndexForSort = lstOrganiseLooseLeafs.SelectedIndex;
        }

        private void lstOrganiseLooseLeafs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var s = sender as ListBox;
            SelectedIndexForSort = s.SelectedIndex;
        }

        private void OrganizeLooseLeafList(int sourceIndex, string typeOfAction)
        {
            sorted = true;
            // The swap is done on a separate list, which is then handed to ResetPublications.
            var reordered = new List<PublicationViewModel>();
            foreach (var publication in MainViewModel.Instance.PublicationsPageViewModelInstance.Publications)
            {
                reordered.Add(publication);
            }
            // Any action other than "UP" moves down. Example: [A,B,C] with "UP" at index 2 becomes
            // [A,C,B] with selection at 1; "DOWN" at index 0 gives [B,A,C] with selection at 1.
            switch (typeOfAction)
            {
                case "UP":
                    var selectedItemObject = reordered[sourceIndex];
                    var upperObject = reordered[sourceIndex - 1];
                    reordered[sourceIndex - 1] = selectedItemObject;
                    reordered[sourceIndex] = upperObject;
                    MainViewModel.Instance.PublicationsPageViewModelInstance.ResetPublications(reordered);
                    // Setting SelectedIndex raises SelectionChanged, which stores the new index in
                    // SelectedIndexForSort.
                    lstOrganiseLooseLeafs.SelectedIndex = sourceIndex - 1;
                    break;
                default:
                    selectedItemObject = reordered[sourceIndex];
                    var lowerObject = reordered[sourceIndex + 1];
                    reordered[sourceIndex + 1] = selectedItemObject;
                    reordered[sourceIndex] = lowerObject;
                    MainViewModel.Instance.PublicationsPageViewModelInstance.ResetPublications(reordered);
                    lstOrganiseLooseLeafs.SelectedIndex = sourceIndex + 1;
                    break;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        private void closeStoryBoard_Completed(object sender, EventArgs e)
        {
            // Must be set before Close so that Window_Closing lets this second close go through.
            closeAnimationDone = true;
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The first close is cancelled so CloseAnimation can play; its Completed handler sets
            // closeAnimationDone and closes again, which then passes.
            if (!closeAnimationDone)
            {
                Storyboard storyboard = (Storyboard)this.FindResource("CloseAnimation");
                storyboard.Begin();
                e.Cancel = true;

            }
        }

        private void Border_MouseEnter_1(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Closes without setting saved, so OnClosing puts back the original order.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
