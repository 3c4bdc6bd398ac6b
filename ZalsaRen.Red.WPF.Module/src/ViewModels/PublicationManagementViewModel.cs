namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    using ZalsaRen.Red.Common.Business;
    using ZalsaRen.Red.Common.BusinessModel;
    using ZalsaRen.Red.Common.HelpClass;
    using ZalsaRen.Red.WPF.Module.Events;
    using ZalsaRen.Red.WPF.Module.Infrastructure;
    using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Mvvm;
    using Microsoft.Practices.Prism.PubSubEvents;
    using Microsoft.Practices.Prism.Regions;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;

    /// <summary>
    ///public  PublicationMangeViewModel
    /// </summary>
    public class PublicationManagementViewModel : BaseBindableViewModel, INavigationAware, IRegionMemberLifetime
    {
        #region Private Variables
        private ObservableCollection<PublicationViewModel> publicationsCollection;

        /// <summary>
        /// The event aggregator
        /// </summary>
        private IEventAggregator eventAggregator;

        /// <summary>
        /// Is Group Mode
        /// </summary>
        private bool isGroupModeOn;

        /// <summary>
        /// Group Name
        /// </summary>
        private string groupName;

        /// <summary>
        /// Is Group Expand
        /// </summary>
        private bool isGroupExpand;

        /// <summary>
        /// Selcted Publication In Group
        /// </summary>
        private ObservableCollection<PublicationViewModel> selectedPublicationsInGroup;

        /// <summary>
        /// Indicate the itemscollection is ready for reorder
        /// </summary>
        private bool readyForReorder = false;

        /// <summary>
        /// Publications
        /// </summary>
        private List<PublicationViewModel> publications;

        #endregion

        #region Public Variables

        /// <summary>
        /// Gets or sets the GoHomeCommand
        /// </summary>
        public DelegateCommand GoHomeCommand { get; private set; }

        /// <summary>
        /// Gets or sets the Backward command
        /// </summary>
        public DelegateCommand BackWardCommand { get; private set; }

        /// <summary>
        /// Gets or sets the  PublicationsCollection
        /// </summary>
        public ObservableCollection<PublicationViewModel> PublicationsCollection
        {
            get
            {
                return publicationsCollection;
            }

            set
            {
                SetProperty(ref publicationsCollection, value);
            }
        }

        /// <summary>
        /// Gets the event aggregator.
        /// </summary>
        /// <value>The event aggregator.</value>
        protected IEventAggregator EventAggregator
        {
            get
            {
                // The event aggregator is resolved lazily on first use and cached; the
                // constructor's subscriptions are the first call.
                return eventAggregator ?? (eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>());
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is group mode on].
        /// </summary>
        /// <value><c>true</c> if [is group mode on]; otherwise, <c>false</c>.</value>
        public bool IsGroupModeOn
        {
            get
            {
                return this.isGroupModeOn;
            }

            set
            {
                // The new mode is stored before the rebuild below, because PublicationGrouped reads
                // IsGroupModeOn to choose the layout.
                SetProperty(ref isGroupModeOn, value);
                if (value)
                {
                    AppServiceBase<SettingsUtil>.Instance.OpenGroup();
                }
                else
                {
                    AppServiceBase<SettingsUtil>.Instance.CloseGroup();
                    // Turning grouping off also closes any expanded group, since the expanded view
                    // only exists in group mode.
                    IsGroupExpand = false;
                }

                // ReorderBySwitchGroupModel is async void and is not awaited; PublicationGrouped
                // runs at once on whatever Publications holds when it returns.
                this.ReorderBySwitchGroupModel();
                this.PublicationGrouped();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [group name].
        /// </summary>
        /// <value><c>true</c> if [group name]; otherwise, <c>false</c>.</value>
        public string GroupName
        {
            get
            {
                return this.groupName;
            }

            set
            {
                SetProperty(ref groupName, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is group expand].
        /// </summary>
        /// <value><c>true</c> if [is group expand]; otherwise, <c>false</c>.</value>
        public bool IsGroupExpand
        {
            get
            {
                return this.isGroupExpand;
            }

            set
            {
                SetProperty(ref isGroupExpand, value);
            }
        }

        /// <summary>
        /// Gets or sets the SelectedGroup.
        /// </summary>
        public ObservableCollection<PublicationViewModel> SelectedPublicationsInGroup
        {
            get
            {
                return this.selectedPublicationsInGroup;
            }

            set
            {
                SetProperty(ref selectedPublicationsInGroup, value);
            }
        }

        #endregion

        #region Cruds

        /// <summary>
        /// Gets or sets the publications.
        /// </summary>
        /// <value>The publications.</value>
        public List<PublicationViewModel> Publications
        {
            get
            {
                return publications;
            }

            set
            {
                SetProperty(ref publications, value);
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PublicationManagementViewModel" /> class.
        /// </summary>
        public PublicationManagementViewModel()
        {
            GoHomeCommand = new DelegateCommand(GoHome);
            // Checking Contains first avoids subscribing the same handler twice on one event.
            if (!EventAggregator.GetEvent<PublicationDeletedEvent>().Contains(this.DeletePublication))
            {
                EventAggregator.GetEvent<PublicationDeletedEvent>().Subscribe(this.DeletePublication);
            }
            if (!EventAggregator.GetEvent<GroupDeletedEvent>().Contains(this.DeleteGroup))
            {
                EventAggregator.GetEvent<GroupDeletedEvent>().Subscribe(this.DeleteGroup);
            }
        }

        /// <summary>
        /// Called when [navigated to].
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            this.Publications = navigationContext.Parameters["allPublicationviewModel"] as List<PublicationViewModel>;
            if (this.Publications != null)
            {
                // Sets the field rather than the property so the saved mode is not written back
                // and no reorder is triggered on arrival; the view's switch is still notified.
                SetProperty(ref isGroupModeOn, AppServiceBase<SettingsUtil>.Instance.GetGroupMode(), nameof(IsGroupModeOn));
                this.PublicationGrouped();
            }
        }

        #region Private Method

        /// <summary>
        /// Gohome method
        /// </summary>
        private void GoHome()
        {
            ServiceFactory.GetService<IRegionManager>().RequestNavigate("MainRegion", new Uri("MyPublication", UriKind.Relative));
        }

        /// <summary>
        /// Reorder publication list by group mode
        /// </summary>
        private async void ReorderBySwitchGroupModel()
        {
            var groupOffLineEditionList = new List<Publication>(); // Off publication under group
            List<PublicationViewModel> rebuiltPublications = new List<PublicationViewModel>(); // View model list
            List<PublicationGroup> publicationGroup = AppServiceBase<PublicationUtil>.Instance.GetPublicationGroupOffline();
            foreach (var group in publicationGroup)
            {
                // Builds one flat list in group order from the stored groups, leaving out titles
                // marked Deleted.
                groupOffLineEditionList.AddRange(group.SortedPublications.FindAll(x => x.PublicationStatus != PublicationStatusEnum.Deleted));
                // GroupID 0 stands for ungrouped titles, which get no cover.
                if (group.GroupID != 0)
                {
                    if (PublicationsPageViewModel.GroupCoversList.Find(g => g.GroupId == group.GroupID) == null)
                    {
                        PublicationsPageViewModel.GroupCoversList.Add(PublicationTools.ConvertToPublicationCoverModel(group.GroupID, group.GroupType, group.GroupCover));
                    }
                }
            }

            // The existing view models are reused only when book ids are unique, the counts match
            // and every stored book is still in Publications, which keeps download state.
            if (PublicationsPageViewModel.IsBookIdUnique && groupOffLineEditionList.Count == Publications.Count
                && groupOffLineEditionList.TrueForAll(book => Publications.Exists(b => b.BookId == book.BookId)))
            {
                foreach (var book in groupOffLineEditionList)
                {
                    PublicationViewModel item = this.Publications.Find(b => b.BookId == book.BookId);
                    item.GroupCover = PublicationsPageViewModel.GroupCoversList.Find(g => g.GroupId == book.Group.GroupID);
                    item.Group = book.Group;
                    rebuiltPublications.Add(item);
                }
            }
            else
            {
                // Otherwise fresh view models are built, and download label and progress are
                // copied over for titles that are downloading.
                rebuiltPublications.AddRange(groupOffLineEditionList.Select(x => new PublicationViewModel(x)));
                foreach (var book in rebuiltPublications)
                {
                    var item = Publications.Find(b => b.BookId == book.BookId);
                    if (item != null && item.IsDownloading)
                    {
                        book.InitialDownloadStatue(new DownloadStatue() { BookId = book.BookId });
                        book.DownloadingLabel = item.DownloadingLabel;
                        book.DownloadProgressValue = item.DownloadProgressValue;
                    }

                    book.GroupCover = PublicationsPageViewModel.GroupCoversList.Find(g => g.GroupId == book.Group.GroupID);
                }
            }

            Publications = rebuiltPublications;
        }

        /// <summary>
        /// Publication display depend on group mode and if the publication has been group.
        /// </summary>
        private void PublicationGrouped()
        {
            var result = this.Publications;
            if (this.IsGroupModeOn)
            {
                int previousGroupId = 0;
                bool isFirstTitleInGroup;
                int groupChildrenNo;
                bool isGrouped;
                foreach (var book in result)
                {
                    // A title opens a new display slot when its group differs from the previous
                    // title's, or when it is ungrouped (0). Example: group ids 0,5,5,0 give slots
                    // at positions 1,2 and 4.
                    isFirstTitleInGroup = previousGroupId != book.Group.GroupID || book.Group.GroupID == 0;
                    previousGroupId = book.Group.GroupID;
                    // Counts all titles in this title's group, anywhere in the list; ungrouped
                    // titles always count 0.
                    groupChildrenNo = result.Count(c => c.Group.GroupID == book.Group.GroupID && c.Group.GroupID != 0);

                    isGrouped = groupChildrenNo > 1;

                    book.GroupDynamicInfo = new PublicationGroupDynamicInfo(isGrouped, isFirstTitleInGroup, groupChildrenNo.ToString());
                }
            }
            else
            {
                foreach (var item in result)
                {
                    item.GroupDynamicInfo = new PublicationGroupDynamicInfo();
                }
            }

            // Reordering is paused while the collection is rebuilt, so the rebuild is not taken
            // for a user move.
            readyForReorder = false; // incase display items collection changed is start working

            // Only first-in-group titles are shown, with duplicates removed by
            // PublicationViewModelEqualityComparer. A grouped slot stands for its whole group.
            this.PublicationsCollection =
            new ObservableCollection<PublicationViewModel>(result.FindAll(b => b.GroupDynamicInfo.IsFirstTitleInGroup).Distinct(new PublicationViewModelEqualityComparer()));
            this.PublicationsCollection.CollectionChanged += this.ItemsCollectionChanged;

            readyForReorder = true; // incase display items collection changed is start working
        }

        /// <summary>
        /// For a new  comming  publication will update
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The e</param>
        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (readyForReorder)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Only Add with a single new item starts a save. A drag-drop move reaches
                        // this branch as an insert; removals are ignored.
                        this.ReorderPublications((e.NewItems[0] as PublicationViewModel).Group.GroupID);
                        return;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Reorder  selectedGroup publication.
        /// </summary>
        /// <param name="groupID">selected Group</param>
        public void ReorderPublications(int groupID)
        {
            if (!this.IsGroupModeOn)
            {
                // With grouping off, the displayed list maps one-to-one onto Publications, so it
                // is copied back by position. This assumes both lists have the same length.
                for (var i = 0; i < this.PublicationsCollection.Count; i++)
                {
                    this.Publications[i] = this.PublicationsCollection[i];
                }

                var bookIDList = this.Publications.Select(x => x.BookId).ToList();
                AppServiceBase<PublicationUtil>.Instance.OrganiseDlsOrder(bookIDList);
            }
            else if (this.IsGroupExpand)
            {
                var selectedPublicationsInGroupOrder = this.SelectedPublicationsInGroup.Select(x => x.BookId).ToList();
                AppServiceBase<PublicationUtil>.Instance.ReorderInternalPublicationOfGroup(selectedPublicationsInGroupOrder, groupID);

                // The group's titles are put back as one block where the group first appeared. If
                // the group is not found, FindIndex returns -1 and InsertRange throws.
                int index = this.Publications.FindIndex(p => p.Group.GroupID == groupID);
                this.Publications.RemoveAll(p => p.Group.GroupID == groupID);
                this.Publications.InsertRange(index, this.SelectedPublicationsInGroup);
            }
            else
            {
                var expandedItems = new List<PublicationViewModel>();

                foreach (var book in this.PublicationsCollection)
                {
                    if (book.GroupDynamicInfo.IsGrouped)
                    {
                        // A collapsed group slot is replaced by all its titles, in their current
                        // internal order.
                        expandedItems.AddRange(this.Publications.FindAll(b => b.Group.GroupID == book.Group.GroupID));
                    }
                    else
                    {
                        expandedItems.Add(book);
                    }
                }

                this.Publications = expandedItems;

                int currentGroupId = 0;
                List<PublicationGroupInput> orderList = new List<PublicationGroupInput>();
                foreach (var book in this.Publications)
                {
                    // Consecutive titles of one group make a single order entry, and each
                    // ungrouped title gets its own entry. Example: ids 0,5,5 give entries [a],
                    // [b,c].
                    if (book.Group.GroupID != currentGroupId || book.Group.GroupID == 0)
                    {
                        orderList.Add(new PublicationGroupInput(new List<int>(), book.Group.GroupID));
                    }

                    orderList.Last().SortedBookIDs.Add(book.BookId);
                    currentGroupId = book.Group.GroupID;
                }

                AppServiceBase<PublicationUtil>.Instance.ReorderPublicationGroup(orderList);
            }
        }

        /// <summary>
        ///Delete Publication
        /// </summary>
        /// <param name="bookId">Book id</param>
        private void DeletePublication(int bookId)
        {
            if (this.Publications != null)
            {
                // The list is rebuilt from stored data instead of removing one item, so groups,
                // covers and order stay consistent.
                ReorderBySwitchGroupModel();
                this.PublicationGrouped();

                if (IsGroupExpand && SelectedPublicationsInGroup != null)
                {
                    var item = SelectedPublicationsInGroup.FirstOrDefault(b => b.BookId == bookId);
                    this.SelectedPublicationsInGroup.Remove(item);
                    // Removing the last title closes the expanded view; otherwise the view is
                    // refreshed to update its title count.
                    if (this.SelectedPublicationsInGroup.Count == 0)
                    {
                        IsGroupExpand = false;
                    }
                    else
                    {
                        this.ExpandGroup(SelectedPublicationsInGroup[0]);
                    }
                }
            }
        }

        /// <summary>
        ///Delete Group
        /// </summary>
        /// <param name="groupId">Deleted Group</param>
        private void DeleteGroup(int groupId)
        {
            if (this.Publications != null)
            {
                ReorderBySwitchGroupModel();
                this.PublicationGrouped();
            }
        }

        /// <summary>
        /// Expand the selected group
        /// </summary>
        /// <param name="selectedGroup">Selected Group Publication</param>
        public void ExpandGroup(PublicationViewModel selectedGroup)
        {
            selectedGroup.IsTitleSelected = false;
            List<PublicationViewModel> groupBook = this.Publications.FindAll(p => p.Group.GroupID == selectedGroup.Group.GroupID);
            if (groupBook != null && groupBook.Count > 0)
            {
                this.SelectedPublicationsInGroup = new ObservableCollection<PublicationViewModel>(groupBook);
                // Produces, for example, "Tax : 3 titles".
                GroupName = string.Format("{0} : {1} titles", selectedGroup.Group.GroupName, this.SelectedPublicationsInGroup.Count);
                IsGroupExpand = true;
            }
            else
            {
                SelectedPublicationsInGroup = null;
                IsGroupExpand = false;
            }
        }

        /// <summary>
        /// Collapse the expanded group
        /// </summary>
        public void CollapseGroup()
        {
            // The display list is rebuilt so that any reorder made while expanded shows in the
            // collapsed view.
            this.PublicationGrouped();
            IsGroupExpand = false;
        }

        #endregion

        /// <summary>
        /// Is the navigation target.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns>Returns the result.</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Called On Navigated From.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            return;
        }

        /// <summary>
        /// Gets a value indicating whether [keep alive].
        /// </summary>
        /// <value><c>true</c> if [keep alive]; otherwise, <c>false</c>.</value>
        public bool KeepAlive
        {
            get { return false; }
        }
    }
}
