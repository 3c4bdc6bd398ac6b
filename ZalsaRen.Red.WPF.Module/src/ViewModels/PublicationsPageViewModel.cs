/*
 * Keeps the library page's publication list and derives the cards it shows. LoadData reads the
 * offline groups, then fetches online (one fetch at a time), and passes each book list to
 * UpdatePublications. UpdatePublications merges the list into the existing view models, records
 * whether any BookId repeats in the static IsBookIdUnique, and calls FilterData. FilterData
 * applies the All, Loan or Subscription filter, computes group info for each title, and rebuilds
 * FiltedPublications with one card per group run. An Add on FiltedPublications or
 * SelectedPublicationsInGroup, while readyForReorder is set, calls ReorderPublications, which
 * rewrites the order of Publications and saves it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using ZalsaRen.Red.WPF.Module.Properties;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    public class PublicationsPageViewModel : BindableBase
    {
        #region Filter

        /// <summary>
        /// SelectedFilter is compared with these three values. All passes Publications through
        /// unchanged, Loan keeps IsLoan titles, and Subscription keeps the others.
        /// </summary>
        private const string FILTER_VALUE_ALL = "All";
        private const string FILTER_VALUE_LOAN = "Loan";
        private const string FILTER_VALUE_SUBSCRIPTION = "Subscription";

        private string selectedFilter = PublicationsPageViewModel.FILTER_VALUE_ALL;
        /// <summary>
        /// UpdatePublications sets this to true when no BookId appears twice in Publications, or
        /// when Publications is null. FilterData reads it to choose between a plain filter and
        /// RebuildPublicationByFilter. Because it is static, every instance shares the value.
        /// </summary>
        public static Boolean IsBookIdUnique = false;

        #endregion

        #region Constructor

        public PublicationsPageViewModel()
        {
            // Each recent-history change reported by PublicationUtil makes this instance re-read
            // its history list through UpdateHistory.
            PublicationUtil.Instance.RecenthistoryChanged += () => { UpdateHistory(); };
        }

        #endregion

        #region Fields

        /// <summary>
        /// Starts as true so the ring shows until LoadData decides whether there is anything to
        /// display.
        /// </summary>
        private Boolean isProgressRingActive = true;
        private Boolean hasHistory = true;
        private Boolean hasPublications = true;
        /// <summary>
        /// Is false while FilterData rebuilds the cards and true after it finishes.
        /// ItemsCollectionChanged checks it so that only Adds made outside a rebuild reorder the
        /// list.
        /// </summary>
        private Boolean readyForReorder = false;
        private String currentUser;
        private String updateAvaliableCount;
        private ObservableCollection<PublicationViewModel> selectedPublicationsInGroup;
        private IEventAggregator eventAggregator;
        private bool isGroupExpand;
        private string groupName;
        private ObservableCollection<RecentHistoryItem> historyPublications;
        /// <summary>
        /// Is set just before the online fetch in LoadData and cleared after it. A second LoadData
        /// call made during that await finishes its offline part and then returns without fetching
        /// again.
        /// </summary>
        private Boolean isGetBookRunning = false;
        public String subtime = null;
        private ObservableCollection<PublicationViewModel> filtedPublications;
        private List<PublicationViewModel> publications;
        /// <summary>
        /// Holds the last card passed to ExpandGroup. ResetPublications and LoadData use it to
        /// rebuild the open group window after the list changes. Because it is static, every
        /// instance shares it.
        /// </summary>
        public static PublicationViewModel EXPANDED_GROUP = null;

        #endregion

        #region Properties

        public DelegateCommand UpdateAllCommand { get; private set; }

        public String UpdateAvaliableCount
        {
            get { return updateAvaliableCount; }
            set { SetProperty(ref updateAvaliableCount, value); }
        }

        public ObservableCollection<PublicationViewModel> SelectedPublicationsInGroup
        {
            get { return selectedPublicationsInGroup; }
            set { SetProperty(ref selectedPublicationsInGroup, value); }
        }

        protected IEventAggregator EventAggregator
        {
            get
            {
                // The aggregator is resolved from IoCContainer on first use and cached in the
                // field, so later calls reuse the same instance.
                return eventAggregator
                       ?? (eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>());
            }
        }

        public bool IsGroupExpand
        {
            get { return isGroupExpand; }
            set { SetProperty(ref isGroupExpand, value); }
        }

        public string GroupName
        {
            get { return groupName; }
            set { SetProperty(ref groupName, value); }
        }

        /// <summary>
        /// LoadData fills this with one cover per non-zero GroupID. The first cover seen for a
        /// group is kept and is not replaced later. FilterData looks up a group's cover here by
        /// GroupID.
        /// </summary>
        public static List<PublicationCoverModel> GroupCoversList { get; set; }
        public String Subtime
        {
            get { return subtime; }
            set { SetProperty(ref subtime, value); }
        }

        /// <summary>
        ///     Gets/sets the processing/loading data state
        /// </summary>
        public Boolean IsProgressRingActive
        {
            get { return isProgressRingActive; }
            set { SetProperty(ref isProgressRingActive, value); }
        }

        /// <summary>
        ///     Gets/sets the current user
        /// </summary>
        public string CurrentUser
        {
            // The getter returns display text, not the stored name. A stored value X reads back as
            // "Sign Out (X)", while the setter stores the raw name.
            get { return @"Sign Out (" + currentUser + @")"; }
            set { SetProperty(ref currentUser, value); }
        }

        public String SelectedFilter
        {
            get { return selectedFilter; }
            set
            {
                // FilterData runs on every assignment, including one that repeats the current
                // value, because its result is not tied to whether SetProperty saw a change.
                SetProperty(ref selectedFilter, value);
                FilterData(true);
            }
        }

        public List<PublicationViewModel> Publications
        {
            get { return publications; }
            private set { SetProperty(ref publications, value); }
        }

        public void ResetPublications(IList<PublicationViewModel> publications)
        {
            // Copies the incoming list, so later edits to Publications, such as the RemoveAll and
            // InsertRange calls in ReorderPublications, do not alter the caller's list.
            Publications = new List<PublicationViewModel>(publications);
            // The shown cards and an open group window follow the list.
            FilterData(true);
            // The group window is rebuilt only when it is open, so its members and title count
            // match the new list.
            if (IsGroupExpand && EXPANDED_GROUP != null)
                ExpandGroup(EXPANDED_GROUP);
        }

        private void PublicationDeleted(Int32 bookId)
        {
            // Drops every entry with this BookId, including copies of the title that sit in other
            // groups.
            ResetPublications(publications.FindAll(o => o.BookId != bookId));
        }

        private void GroupDeleted(Int32 groupId)
        {
            // Every title of the group is deleted from the device, also where it shows outside the group.
            var bookIds = publications.FindAll(o => o.Group.GroupID == groupId).Select(o => o.BookId).ToList();
            // bookIds is built with ToList from the current list before the second FindAll runs,
            // so the set of removed ids is fixed before ResetPublications replaces Publications.
            ResetPublications(publications.FindAll(o => !bookIds.Contains(o.BookId)));
        }

        public async Task RemovePublication(Int32 bookid)
        {
            // Works on a copy, updates the shown list through ResetPublications, and only then
            // asks PublicationUtil to delete the title. The method has no await, so all of it runs
            // before the returned task completes.
            var tmpPub = publications.ToList();
            tmpPub.RemoveAll(o => o.BookId == bookid);
            ResetPublications(tmpPub);
            PublicationUtil.Instance.DeletePublicationByUser(bookid);
        }

        /// <summary>
        /// With updateSource true, the cards are rebuilt into a new FiltedPublications. With false,
        /// only GroupDynamicInfo is recomputed on the existing view models and the shown collection
        /// is kept, which is how DownloadedCompleted calls it.
        /// </summary>
        private void FilterData(Boolean updateSource = true)
        {
            //Prevent ReorderPublications being fired on item moving
            readyForReorder = false;

            if (Publications != null)
            {
                List<PublicationViewModel> publicationViewModels = null;

                // With repeated BookIds, the Loan and Subscription branches rebuild the grouping
                // from offline data through RebuildPublicationByFilter instead of filtering
                // Publications directly.
                if (SelectedFilter == PublicationsPageViewModel.FILTER_VALUE_ALL)
                {
                    publicationViewModels = Publications;
                }
                else if (SelectedFilter == PublicationsPageViewModel.FILTER_VALUE_LOAN)
                {
                    //For Loan and Subscription we know that book ID cannot be repeated
                    if (IsBookIdUnique)
                        publicationViewModels =
                            Publications.FindAll(x => x.IsLoan);
                    else
                        publicationViewModels =
                            RebuildPublicationByFilter(true);
                }
                else if (SelectedFilter == PublicationsPageViewModel.FILTER_VALUE_SUBSCRIPTION)
                {
                    //For Loan and Subscription we know that book ID cannot be repeated
                    if (IsBookIdUnique)
                        publicationViewModels =
                            Publications.FindAll(x => !x.IsLoan);
                    else
                        publicationViewModels =
                            RebuildPublicationByFilter(false);
                }

                // In group mode each title gets computed group info. Otherwise every title gets a
                // default PublicationGroupDynamicInfo, and FilterData's later step keeps only
                // titles that this default marks as first in group.
                Boolean isGroupModeOn = AppServiceBase<SettingsUtil>.Instance.GetGroupMode();
                if (isGroupModeOn)
                {
                    // Holds the previous title's GroupID, so group runs are detected only between
                    // titles that are next to each other in the filtered list.
                    int groupId = 0;
                    foreach (var book in publicationViewModels)
                    {
                        // A title opens a card when its group differs from the previous title's
                        // group, or when it is ungrouped. For GroupIDs 5,5,0,7,5 the flags are
                        // true,false,true,true,true.
                        Boolean isFirstTitle = groupId != book.Group.GroupID || book.Group.GroupID == 0;
                        groupId = book.Group.GroupID;

                        // Counts every title in the filtered list with the same non-zero GroupID,
                        // wherever it sits, and gives 0 for ungrouped titles. A group left with a
                        // single title after filtering is treated as a plain title.
                        int countOfTitles =
                            publicationViewModels.Count(c => c.Group.GroupID == book.Group.GroupID && c.Group.GroupID != 0);
                        Boolean isGroup = countOfTitles > 1;
                        Boolean hasUpdate = false;
                        Boolean isLoan = false;
                        Boolean isExpired = false;
                        string groupContent = string.Empty;
                        string loanInfo = string.Empty;

                        if (isGroup)
                        {
                            var publicationsInSameGroup =
                                publicationViewModels.FindAll(c => c.Group.GroupID == book.Group.GroupID).ToList();
                            // The cover comes from GroupCoversList, which LoadData fills. Its Type
                            // decides whether the group can count as a loan group.
                            book.GroupCover =
                                GroupCoversList.Find(g => g.GroupId == book.Group.GroupID);
                            // The group is a loan group only if its cover type is Loan and every
                            // member is a loan. It is expired only if the cover type is Loan and
                            // every member has expired. Loan info is shown only when all members
                            // share the same text.
                            isLoan = book.GroupCover.Type == GroupType.Loan
                                    && publicationsInSameGroup.All(p => p.IsLoan);
                            isExpired = book.GroupCover.Type == GroupType.Loan
                                       && publicationsInSameGroup.All(p => p.Expired);
                            //Set loan info text for Loan Group.
                            if (isLoan && publicationsInSameGroup.All(p => p.LoanInfo == book.LoanInfo))
                                loanInfo = book.LoanInfo;

                            // For an expired group, the expired text replaces any download or
                            // update count.
                            if (isExpired)
                            {
                                groupContent = Resources.ExpiredText;
                            }
                            else
                            {
                                // Downloads take precedence over updates. For example, with 2
                                // members in Download status and 3 updates on Current members, the
                                // text is "2 Downloads available". Update counts are summed only
                                // when no member waits for download.
                                var numOfDownloads = publicationsInSameGroup.Count(c => c.PublicationStatus == PublicationStatusEnum.Download);
                                if (numOfDownloads == 0)
                                {
                                    var numOfUpdate = publicationsInSameGroup
                                        .FindAll(c => c.PublicationStatus == PublicationStatusEnum.Current)
                                        .Sum(s => s.UpdateCount);

                                    if (numOfUpdate == 0)
                                    {
                                        groupContent = "Up to date";
                                    }
                                    else if (numOfUpdate > 0) {
                                        // The count is the sum of UpdateCount over Current
                                        // members, not the number of members. Two members with 1
                                        // and 2 updates give "3 Updates available".
                                        groupContent = String.Format("{0} Updates available", numOfUpdate);
                                        hasUpdate = true;
                                    }
                                }
                                else if (numOfDownloads > 0)
                                {
                                    groupContent = String.Format("{0} Downloads available", numOfDownloads);
                                    hasUpdate = true;
                                }
                            }
                        }

                        // Every member receives the group info, not only the first one, so any
                        // member found later, as in ExpandGroup, carries the same counts and
                        // flags.
                        book.GroupDynamicInfo = new PublicationGroupDynamicInfo(isGroup, isFirstTitle,
                            countOfTitles.ToString(), hasUpdate, groupContent, isExpired, isLoan, loanInfo);
                    }
                }
                else
                {
                    foreach (var book in publicationViewModels)
                    {
                        book.GroupDynamicInfo = new PublicationGroupDynamicInfo();
                    }
                }

                if (updateSource)
                {
                    // Only titles that open a card are kept, then deduplicated with
                    // PublicationViewModelEqualityComparer. Each call creates a new collection, so
                    // the handler is attached to that new instance.
                    FiltedPublications =
                        new ObservableCollection<PublicationViewModel>(
                            publicationViewModels.FindAll(b => b.GroupDynamicInfo.IsFirstTitleInGroup)
                                .Distinct(new PublicationViewModelEqualityComparer()));

                    // The handler is attached after the collection is built from the list, so
                    // filling it does not count as an Add for reordering.
                    FiltedPublications.CollectionChanged += ItemsCollectionChanged;
                }
            }

            //Enable ReorderPublications
            readyForReorder = true;
        }

        /// <summary>
        /// Re-reads offline publications with the wanted IsLoan value, regroups them with
        /// BuildPublicationGroup, and maps each book back to an existing view model with the same
        /// BookId. The view model must also be in the same group, unless the rebuilt group's ID is
        /// 0, which matches any group. The result follows the rebuilt group order.
        /// </summary>
        private List<PublicationViewModel> RebuildPublicationByFilter(Boolean isLoan)
        {
            List<Publication> books = PublicationUtil.Instance
                .GetPublicationOffline()
                .FindAll(x => x.IsLoan == isLoan);

            List<PublicationViewModel> newPublication = new List<PublicationViewModel>();

            if (books != null && books.Count > 0)
            {
                var newGroupList = PublicationUtil.Instance
                    .BuildPublicationGroup(books);

                foreach (var newGroup in newGroupList)
                {
                    foreach (var bk in newGroup.Publications)
                    {
                        newPublication.Add(
                                Publications
                                    .Find(
                                        b =>
                                            b.BookId == bk.BookId &&
                                            (newGroup.GroupID == b.Group.GroupID || newGroup.GroupID == 0)));
                    }
                }
            }
            return newPublication;
        }

        public bool HasHistory
        {
            get { return hasHistory; }
            set { SetProperty(ref hasHistory, value); }
        }

        public bool HasPublications
        {
            get { return hasPublications; }
            set { SetProperty(ref hasPublications, value); }
        }

        /// <summary>
        /// Reuses an existing view model when both BookId and GroupID match, so bound cards keep
        /// their objects. A matched title is refreshed when its version, loan flag or days
        /// remaining differ, and always on an offline pass. The cards are refiltered only when the
        /// count changes or a title is new or refreshed.
        /// </summary>
        private void UpdatePublications(List<Publication> newList, bool isOffline = false)
        {
            Boolean isUpdateSource = false;

            if (Publications != null)
            {
                if (newList == null)
                {
                    // A null list clears Publications and forces a refilter.
                    Publications = null;
                    isUpdateSource = true;
                }
                else
                {
                    if (newList.Count != Publications.Count)
                        isUpdateSource = true;

                    List<PublicationViewModel> newPubs = new List<PublicationViewModel>();

                    foreach (var publication in newList)
                    {
                        PublicationViewModel existingPublication =
                            Publications.FirstOrDefault(
                                x => x.BookId == publication.BookId && x.Group.GroupID == publication.Group.GroupID);

                        if (existingPublication != null)
                        {
                            // The stored Version is a string, so the new CurrentVersion is
                            // compared through ToString.
                            if (existingPublication.Version != publication.CurrentVersion.ToString() || isOffline
                                || existingPublication.IsLoan != publication.IsLoan
                                || existingPublication.DaysRemaining != publication.DaysRemaining)
                            {
                                existingPublication.UpdateData(publication);

                                isUpdateSource = true;
                            }

                            newPubs.Add(existingPublication);
                        }
                        else
                        {
                            newPubs.Add(new PublicationViewModel(publication));

                            isUpdateSource = true;
                        }
                    }

                    Publications = newPubs;
                }
            }
            else
            {
                // On the first load, a null or empty list leaves Publications null, and
                // SetProperty runs only when there is something to change.
                var newPubs = newList == null || newList.Count == 0
                    ? null
                    : newList.Select(x => new PublicationViewModel(x)).ToList();

                if (newPubs != null || Publications != null)
                    Publications = newPubs;

                isUpdateSource = true;
            }

            if (isUpdateSource)
            {
                // Grouping by BookId detects repeats. BookIds 1,2,2 give 2 groups for 3 items, so
                // the flag becomes false.
                PublicationsPageViewModel.IsBookIdUnique =
                    Publications == null
                    || Publications.GroupBy(p => p.BookId).Count() == Publications.Count;

                FilterData(true);

                // The offline pass skips this step because LoadData already refreshed the history
                // before calling it.
                if (!isOffline)
                    UpdateHistory();
            }
        }

        public ObservableCollection<PublicationViewModel> FiltedPublications
        {
            get { return filtedPublications; }
            set { SetProperty(ref filtedPublications, value); }
        }

        /// <summary>
        /// Records the card as the expanded group, applies the current filter, and collects every
        /// title with the card's GroupID. The window opens only when at least one member is found.
        /// </summary>
        public void ExpandGroup(PublicationViewModel selectedGroup)
        {
            EXPANDED_GROUP = selectedGroup;
            List<PublicationViewModel> bookWithFilter = null;
            if (SelectedFilter == PublicationsPageViewModel.FILTER_VALUE_ALL)
            {
                bookWithFilter = Publications;
            }
            else if (SelectedFilter == PublicationsPageViewModel.FILTER_VALUE_LOAN)
            {
                bookWithFilter = Publications?.FindAll(x => x.IsLoan);
            }
            else if (SelectedFilter == PublicationsPageViewModel.FILTER_VALUE_SUBSCRIPTION)
            {
                bookWithFilter = Publications?.FindAll(x => !x.IsLoan);
            }

            // This uses a plain loan filter even when book ids repeat. The members come from
            // Publications and follow its order; with no titles the group has none.
            SelectedPublicationsInGroup = new ObservableCollection<PublicationViewModel>(
                (bookWithFilter ?? new List<PublicationViewModel>()).FindAll(
                    p => p.Group.GroupID == selectedGroup.Group.GroupID));

            if (SelectedPublicationsInGroup.Count > 0)
            {
                // Each expand creates a new collection, so the reorder handler is attached to it
                // again.
                SelectedPublicationsInGroup.CollectionChanged += ItemsCollectionChanged;
                // The header combines the group name and member count, for example "Name : 4
                // titles".
                GroupName = String.Format("{0} : {1} titles", selectedGroup.Group.GroupName,
                    SelectedPublicationsInGroup.Count);
                IsGroupExpand = true;
            }
            else
            {
                IsGroupExpand = false;
            }
        }

        /// <summary>
        /// Handles DownloadedEvent. The existing cards get fresh group counts in place, then the
        /// badge is recomputed from titles now in Current status.
        /// </summary>
        private void DownloadedCompleted(Object param)
        {
            FilterData(false);

            UpdateAvaliableCount = GetUpdateAvailableCount(
                Publications
                    .FindAll(
                        c => c.PublicationStatus == PublicationStatusEnum.Current)
                            .Select(x => x.BookId));
        }

        /// <summary>
        /// Counts distinct BookIds, so a title listed in two groups counts once. IDs 4,4,9 give
        /// "2". Zero or a null list gives an empty string rather than "0".
        /// </summary>
        private String GetUpdateAvailableCount(IEnumerable<Int32> bookIds)
        {
            Int32 updatescount = 0;

            if (bookIds != null)
            {
                updatescount = bookIds.Distinct().Count();
            }
            if (updatescount > 0)
                return updatescount.ToString();

            return String.Empty;
        }

        /// <summary>
        ///     Entry point to load the data, bound to Home window
        /// </summary>
        /// <returns></returns>
        public async Task LoadData()
        {
            // The ring is turned on and the empty state is cleared before loading starts.
            IsProgressRingActive = true;
            HasPublications = true;

            LoginUserDetails user = GlobalAccess.Instance.CurrentUserInfo;
            if (user != null)
                CurrentUser = user.FullName;

            //Subscribe to download completed event
            if (!EventAggregator.GetEvent<DownloadedEvent>().Contains(DownloadedCompleted))
                EventAggregator.GetEvent<DownloadedEvent>().Subscribe(DownloadedCompleted);

            //Subscribe to the deletes of a title card and a group card
            if (!EventAggregator.GetEvent<PublicationDeletedEvent>().Contains(PublicationDeleted))
                EventAggregator.GetEvent<PublicationDeletedEvent>().Subscribe(PublicationDeleted);
            if (!EventAggregator.GetEvent<GroupDeletedEvent>().Contains(GroupDeleted))
                EventAggregator.GetEvent<GroupDeletedEvent>().Subscribe(GroupDeleted);

            //Actively refresh the token when data is loaded
            SyncUtil.Instance.RequestSyncAction();

            //Update history offline
            UpdateHistory();

            // Created here before the offline loop adds covers to it.
            if (GroupCoversList == null)
                GroupCoversList = new List<PublicationCoverModel>();

            /*
             * Getting publication from offline database
             */
            List<Publication> books = new List<Publication>();
            List<PublicationGroup> grouplist = PublicationUtil.Instance
                .GetPublicationGroupOffline();

            // Titles in Ready status are dropped from each offline group. A cover is added only
            // for a non-zero group not already in the list.
            foreach (var group in grouplist)
            {
                books.AddRange(group.SortedPublications.FindAll(x => x.PublicationStatus != PublicationStatusEnum.Ready));

                //Generate group cover from local DTO
                if (group.GroupID != 0)
                {
                    if (GroupCoversList.Find(g => g.GroupId == group.GroupID) == null)
                    {
                        GroupCoversList.Add(group.GroupID.ConvertToPublicationCoverModel(
                            group.GroupType,
                            group.GroupCover));
                    }
                }
            }

            // The badge is set from the offline books before they are merged into Publications.
            UpdateAvaliableCount = GetUpdateAvailableCount(
                books
                    .FindAll(
                        c => c.PublicationStatus == PublicationStatusEnum.Current)
                        .Select(x => x.BookId));

            // The offline pass passes isOffline as true, which refreshes every matched view model.
            UpdatePublications(books, true);
            // The ring stays on only if it was already on and there are still no titles. Once
            // offline titles exist, it turns off while the online fetch runs.
            IsProgressRingActive = IsProgressRingActive && (Publications == null || publications.Count == 0);

            // After an offline load in group mode, the last expanded group is reopened, whether or
            // not the window was open.
            if (PublicationsPageViewModel.EXPANDED_GROUP != null
                && AppServiceBase<SettingsUtil>.Instance.GetGroupMode())
                ExpandGroup(PublicationsPageViewModel.EXPANDED_GROUP);

            // Returns after the offline part when another call is already fetching online.
            if (isGetBookRunning)
            {
                return;
            }

            isGetBookRunning = true;
            /*
             * Getting publication online
             */
            OnlinePublicationGroupResult result =
                    await PublicationUtil.Instance.GetPublicationGroupOnline();

            // On success the online groups are processed like the offline ones, then merged
            // without the offline flag. That merge refreshes the history if anything changed, and
            // the group window is rebuilt only if it is open.
            if (result.RequestStatus == RequestStatusEnum.Success)
            {
                List<Publication> newBooks =
                        new List<Publication>();

                foreach (var group in result.PublicationViewModels)
                {
                    newBooks.AddRange(group.SortedPublications.FindAll(x => x.PublicationStatus != PublicationStatusEnum.Ready));
                    if (group.GroupID != 0)
                    {
                        if (GroupCoversList.Find(g => g.GroupId == group.GroupID) == null)
                        {
                            GroupCoversList.Add(group.GroupID.ConvertToPublicationCoverModel(
                                group.GroupType,
                                group.GroupCover));
                        }
                    }
                }

                UpdateAvaliableCount = GetUpdateAvailableCount(
                    newBooks
                        .FindAll(
                            c => c.PublicationStatus == PublicationStatusEnum.Current)
                            .Select(x => x.BookId));

                UpdatePublications(newBooks);

                if (IsGroupExpand
                && PublicationsPageViewModel.EXPANDED_GROUP != null
                && AppServiceBase<SettingsUtil>.Instance.GetGroupMode())
                    ExpandGroup(PublicationsPageViewModel.EXPANDED_GROUP);

                // Ready titles were dropped when building the list, so this is true whenever any
                // title remains. Other request statuses leave the value as set at the start.
                HasPublications = Publications != null && (Publications.Count(x => x.PublicationStatus != PublicationStatusEnum.Ready) > 0);
            }
            else if (result.RequestStatus == RequestStatusEnum.Expired)
            {
                HasPublications = Publications != null && (Publications.Count(x => x.PublicationStatus != PublicationStatusEnum.Ready) > 0);
            }

            // Clearing the flag lets the next LoadData fetch online again, and the ring turns off
            // whatever the request status was.
            isGetBookRunning = false;
            IsProgressRingActive = false;

        }


        #endregion

        #region History

        private void UpdateHistory()
        {
            // Asks for up to 10 recent items. An empty or null result gives an empty collection,
            // not null, with HasHistory false.
            var historyPublications = PublicationContentUtil.Instance.GetRecentHistory(10);
            if (historyPublications == null || historyPublications.Count == 0)
            {
                HasHistory = false;
                HistoryPublications = new ObservableCollection<RecentHistoryItem>();
            }
            else
            {
                HistoryPublications = new ObservableCollection<RecentHistoryItem>(historyPublications);
                HasHistory = true;
            }
        }

        public ObservableCollection<RecentHistoryItem> HistoryPublications
        {
            get { return historyPublications; }
            set { SetProperty(ref historyPublications, value); }
        }

        #endregion

        #region Reorder functions

        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions are handled, and only the first new item is used, as the moved
            // item. A Move action raises no reorder.
            if (readyForReorder)  //prevents ReorderBooks being called on startup/initialization
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        ReorderPublications(e.NewItems[0] as PublicationViewModel);
                        break;
                }
            }
        }

        /// <summary>
        /// Outside group mode the shown order is copied back into Publications and saved through
        /// OrganiseDlsOrder. In group mode either the expanded group's internal order or the whole
        /// group layout is saved.
        /// </summary>
        private void ReorderPublications(PublicationViewModel movedItem)
        {
            Boolean isGroupMode = AppServiceBase<SettingsUtil>.Instance.GetGroupMode();
            if (!isGroupMode)
            {
                if (Publications == null || FiltedPublications == null)
                    return;

                if (SelectedFilter == PublicationsPageViewModel.FILTER_VALUE_ALL)
                {
                    // With the All filter, shown item i simply replaces entry i of Publications.
                    for (int i = 0; i < FiltedPublications.Count; i++)
                        Publications[i] = FiltedPublications[i];
                }
                else
                {
                    // Under a filter, each shown title goes into the next slot with the same
                    // IsLoan value, so hidden titles keep their places. For Publications L1,S1,L2
                    // with the Loan view showing L2,L1, the result is L2,S1,L1.
                    int publicationIndex = 0;
                    foreach (var publication in FiltedPublications)
                    {
                        while (Publications[publicationIndex].IsLoan != publication.IsLoan) { publicationIndex++; }
                        Publications[publicationIndex] = publication;
                        publicationIndex++;
                    }
                }

                AppServiceBase<PublicationUtil>.Instance.OrganiseDlsOrder(Publications.Select(x => x.BookId).ToList());
            }
            else
            {
                if (IsGroupExpand)
                {
                    // The new order of the expanded group's members is saved for that group before
                    // Publications is rearranged.
                    AppServiceBase<PublicationUtil>.Instance.ReorderInternalPublicationOfGroup(
                        SelectedPublicationsInGroup.Select(x => x.BookId).ToList(),
                        movedItem.Group.GroupID);

                    // The group's old position is taken before its shown members are removed, so
                    // the reordered members from the expanded view go back into the same place,
                    // ahead of any members the filter hides.
                    var groupIndex =
                        Publications.FindIndex(p => p.Group.GroupID == movedItem.Group.GroupID);

                    Publications.RemoveAll(p => SelectedPublicationsInGroup.Contains(p));
                    Publications.InsertRange(groupIndex, SelectedPublicationsInGroup);
                }
                else
                {
                    // A collapsed group card moves all its members. A single title moves alone.
                    // Both are placed right after every title of the card shown before them.
                    List<PublicationViewModel> group;
                    if (movedItem.GroupDynamicInfo.IsGrouped)
                    {
                        var iNewIndex = FiltedPublications.IndexOf(movedItem);
                        //Move group as to new index
                        group = Publications.FindAll(p => p.Group.GroupID == movedItem.Group.GroupID);
                        Publications.RemoveAll(p => p.Group.GroupID == movedItem.Group.GroupID);
                        // For shown cards A, G(g1,g2), B with G moved to the top,
                        // IndexAfterShownCard(0) returns 0 and Publications becomes g1,g2,A,B.
                        Publications.InsertRange(IndexAfterShownCard(iNewIndex), group);
                    }
                    else
                    {
                        //Move single item
                        Int32 index = FiltedPublications.IndexOf(movedItem);
                        Publications.Remove(movedItem);
                        // When the moved single title lands right after a collapsed group card,
                        // it is placed after the last member of that group rather than inside it.
                        Publications.Insert(IndexAfterShownCard(index), movedItem);
                    }
                    //Save new order
                    Int32 groupId = 0;
                    // Consecutive titles with the same non-zero GroupID form one entry, and each
                    // ungrouped title gets its own. GroupIDs 0,3,3,0 for books a,b,c,d give [0:a],
                    // [3:b,c], [0:d].
                    List<PublicationGroupInput> newOrderList = new List<PublicationGroupInput>();

                    foreach (var source in Publications)
                    {
                        if (source.Group.GroupID != groupId || source.Group.GroupID == 0)
                        {
                            newOrderList.Add(new PublicationGroupInput(new List<int>(), source.Group.GroupID));
                        }
                        newOrderList.Last().SortedBookIDs.Add(source.BookId);
                        groupId = source.Group.GroupID;
                    }

                    AppServiceBase<PublicationUtil>.Instance
                        .ReorderPublicationGroup(newOrderList);
                }
            }
        }

        /// <summary>
        /// The place in Publications for a card moved to shownIndex in FiltedPublications, where a
        /// group takes one card but one slot per member in Publications: right after every title
        /// of the card shown before it, or 0 at the top.
        /// </summary>
        private int IndexAfterShownCard(int shownIndex)
        {
            if (shownIndex == 0)
                return 0;
            var card = FiltedPublications[shownIndex - 1];
            // For Publications A,g1,g2,B shown as cards A,G,B, shownIndex 2 picks card G. The last
            // index of its members is 2, so the result is 3.
            return Publications.FindLastIndex(b => b == card || (card.Group.GroupID != 0 && b.Group.GroupID == card.Group.GroupID)) + 1;
        }

        #endregion

    }
}
