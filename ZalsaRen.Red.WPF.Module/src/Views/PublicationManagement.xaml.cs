/*
 * Code-behind for a publication list control that lets the user pick a publication, move it one
 * place up or down, and open or close a group's expanded view. Selecting an item stores its index
 * in a shared static field and marks only that publication as title-selected. The up and down
 * image handlers read that index and swap the item with its neighbour through
 * OrganizeLooseLeafList. They then step the index and reselect it, so the highlight follows the
 * moved item. Each time, the view model's IsGroupExpand flag decides whether the expanded group's
 * collection or the top-level collection is edited.
 */
using ZalsaRen.Red.WPF.Module.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Unity;
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for PublicationManagement.xaml
    /// </summary>
    public partial class PublicationManagement : UserControl
    {
        /// <summary>
        /// Static, so one value is shared by every instance of this control; it holds the index
        /// last selected in either list and starts at 0 before any selection.
        /// </summary>
        private static int SelectedIndexForSort = 0;

        public PublicationManagement()
        {
            InitializeComponent();
            // Each control builds its own view model, and every handler below casts DataContext
            // back to this type.
            this.DataContext = new PublicationManagementViewModel();
        }


        /// <summary>
        /// Opens the clicked publication's group only when it has group info marked as grouped and
        /// no group is already expanded; otherwise the click does nothing.
        /// </summary>
        private void ExpandGroup(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            PublicationViewModel publication = button.DataContext as PublicationViewModel;
            PublicationManagementViewModel publicationManagementVM = this.DataContext as PublicationManagementViewModel;
            if (publication.GroupDynamicInfo != null && publication.GroupDynamicInfo.IsGrouped && !publicationManagementVM.IsGroupExpand)
            {
                publicationManagementVM.ExpandGroup(publication);
            }
        }
        private void ListView_SelctionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Skips changes that only remove items, such as the selection being cleared to null.
            if (e.AddedItems.Count > 0)
            {
                ListBox lstTitle = sender as ListBox;
                // The index is stored whichever list raised the event, so it always refers to the
                // list that was clicked last.
                SelectedIndexForSort = lstTitle.SelectedIndex;
                PublicationViewModel publication = e.AddedItems[0] as PublicationViewModel;
                PublicationManagementViewModel publicationManagementVM = this.DataContext as PublicationManagementViewModel;


                // Clears the flag in both the top-level list and the expanded group, so the new
                // item ends up the only one marked in these two collections.
                foreach (var item in publicationManagementVM.PublicationsCollection)
                {
                    if (item.IsTitleSelected)
                    {
                        item.IsTitleSelected = false;
                    }
                }
                // The group collection is checked because it can be unset when no group has been
                // expanded.
                if (publicationManagementVM.SelectedPublicationsInGroup != null)
                {
                    foreach (var item in publicationManagementVM.SelectedPublicationsInGroup)
                    {
                        if (item.IsTitleSelected)
                        {
                            item.IsTitleSelected = false;
                        }
                    }
                }

                publication.IsTitleSelected = true;
            }
        }

        /// <summary>
        /// Moves the stored item one place up. For example, with index 3 the items at 2 and 3 swap,
        /// the index becomes 2, and row 2 is reselected.
        /// </summary>
        private void ImageMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PublicationManagementViewModel publicationManagementVM = this.DataContext as PublicationManagementViewModel;
            // Index 0 is already first, so nothing moves.
            if (SelectedIndexForSort != 0)
            {
                if (publicationManagementVM.IsGroupExpand)
                {
                    OrganizeLooseLeafList(SelectedIndexForSort, "UP", publicationManagementVM.SelectedPublicationsInGroup);
                    if (SelectedIndexForSort != 0)
                    {
                            SelectedIndexForSort--;
                        
                    }
                    // Reselecting the new index keeps the highlight on the item that was just
                    // moved.
                    PublicationsExpandListView.SelectedIndex = SelectedIndexForSort;
                }
                else
                {
                    OrganizeLooseLeafList(SelectedIndexForSort, "UP", publicationManagementVM.PublicationsCollection);
                    if (SelectedIndexForSort != 0)
                    {
                            SelectedIndexForSort--;
                        
                    }
                    PublicationsUnexpandListView.SelectedIndex = SelectedIndexForSort;
                }
            }

        }

        /// <summary>
        /// Moves the stored item one place down. With 5 items, index 4 does nothing; index 2 swaps
        /// with 3, and the index becomes 3.
        /// </summary>
        private void ImageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PublicationManagementViewModel publicationManagementVM = this.DataContext as PublicationManagementViewModel;
            if (publicationManagementVM.IsGroupExpand)
            {
                // The last index has no neighbour below, so the swap is skipped there.
                if (SelectedIndexForSort != publicationManagementVM.SelectedPublicationsInGroup.Count - 1)
                {
                    OrganizeLooseLeafList(SelectedIndexForSort, "DOWN", publicationManagementVM.SelectedPublicationsInGroup);

                    if (SelectedIndexForSort < publicationManagementVM.SelectedPublicationsInGroup.Count)
                    {
                            SelectedIndexForSort++;
                       
                    }
                    PublicationsExpandListView.SelectedIndex = SelectedIndexForSort;

                }
            }
            else
            {
                if (SelectedIndexForSort != publicationManagementVM.PublicationsCollection.Count - 1)
                {
                    OrganizeLooseLeafList(SelectedIndexForSort, "DOWN", publicationManagementVM.PublicationsCollection);

                    if (SelectedIndexForSort < publicationManagementVM.PublicationsCollection.Count)
                    {
                            SelectedIndexForSort++;
                       
                    }
                    PublicationsUnexpandListView.SelectedIndex = SelectedIndexForSort;

                }
            }
        }
        /// <summary>
        /// Swaps the item at sourceIndex with the item above it for "UP", or below it for any other
        /// string. The swap is done in a copied list, which then replaces the whole view-model
        /// collection as a new ObservableCollection. Finally, the view model is asked to reorder
        /// the moved item's group. Callers keep the neighbour index inside the list.
        /// </summary>
        private void OrganizeLooseLeafList(int sourceIndex, string typeOfAction, System.Collections.ObjectModel.ObservableCollection<PublicationViewModel> publicationSource)
        {
            PublicationManagementViewModel publicationManagementVM = this.DataContext as PublicationManagementViewModel;
            // The swap is done on a plain copy, and the bound collection is replaced afterwards in
            // one assignment.
            List<PublicationViewModel> reordered = new List<PublicationViewModel>();
            foreach (var item in publicationSource)
            {
                reordered.Add(item);
            }
            PublicationViewModel movedItem;
            PublicationViewModel neighbour;
            if (typeOfAction == "UP")
            {
                movedItem = reordered[sourceIndex];
                neighbour = reordered[(sourceIndex - 1)];

                reordered[(sourceIndex - 1)] = movedItem;
                reordered[sourceIndex] = neighbour;
                // The collection to replace is chosen by IsGroupExpand, not by publicationSource,
                // so callers pass the collection that matches the current flag.
                if (publicationManagementVM.IsGroupExpand)
                {
                    publicationManagementVM.SelectedPublicationsInGroup = new System.Collections.ObjectModel.ObservableCollection<PublicationViewModel>(reordered);
                }
                else
                {
                    publicationManagementVM.PublicationsCollection = new System.Collections.ObjectModel.ObservableCollection<PublicationViewModel>(reordered);
                }
                // The group ID comes from the item that moved, which after the swap sits one place
                // higher.
                publicationManagementVM.ReorderPublications(movedItem.Group.GroupID);
            }
            else
            {
                // Same as the up case, mirrored to the next index.
                movedItem = reordered[sourceIndex];
                neighbour = reordered[(sourceIndex + 1)];
                reordered[(sourceIndex + 1)] = movedItem;
                reordered[sourceIndex] = neighbour;
                if (publicationManagementVM.IsGroupExpand)
                {
                    publicationManagementVM.SelectedPublicationsInGroup = new System.Collections.ObjectModel.ObservableCollection<PublicationViewModel>(reordered);
                }
                else
                {
                    publicationManagementVM.PublicationsCollection = new System.Collections.ObjectModel.ObservableCollection<PublicationViewModel>(reordered);
                }
                publicationManagementVM.ReorderPublications(movedItem.Group.GroupID);

            }
        }
        /// <summary>
        /// Collapses the expanded group and clears the selection in both lists, so neither keeps a
        /// highlighted row.
        /// </summary>
        private void CloseExpandGroup_Click(object sender, RoutedEventArgs e)
        {

            PublicationManagementViewModel publicationManagementVM = this.DataContext as PublicationManagementViewModel;
            publicationManagementVM.CollapseGroup();
            PublicationsUnexpandListView.SelectedItem = null;
            PublicationsExpandListView.SelectedItem = null;
        }



    }
}
