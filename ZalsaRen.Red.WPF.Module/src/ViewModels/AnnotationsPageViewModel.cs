/*
 * Backs a page that lists annotations and manages the category tags used to filter them. Tag check
 * states, the "no tag" checkbox, the selected type filter and the search keywords are all fed into
 * FilterData, which queries AnnotationUtil and replaces AnnotationCollections, the empty-state tip
 * and the share flag. Tag create, edit, delete and reorder actions go through AnnCategoryTagUtil
 * and are mirrored in TagCollections. OnNavigatedTo must run first, because FilterData reads
 * TagCollections and that method is what builds it. One popup holds two boards, the tag list and
 * the new/edit tag form, and SwitchAnnoAndTag toggles between them.
 */
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.Infrastructure.Notification;
using ZalsaRen.Red.WPF.Module.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    public class AnnotationsPageViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        #region Field
        /// <summary>
        /// These strings are the values SelectedFilter is compared against in FilterData. A value
        /// that matches none of them falls back to AnnotationType.All.
        /// </summary>
        private const string FILTER_VALUE_ALL = "All";
        private const string FILTER_VALUE_NOTES = "Notes";
        private const string FILTER_VALUE_HIGHLIGHTS = "Highlights";
        private const string FILTER_VALUE_ORPHANS = "Orphans";

        private Visibility tagBoardVisible;
        private Visibility newTagBoardVisible = Visibility.Collapsed;
        private ObservableCollection<RecentHistoryItem> historyPublications;
        private bool isHistoryPopupOpen;
        private Visibility isOrphanPageVisible = Visibility.Collapsed;
        private Annotation orphanAnnotation;
        private string annotationPageTitle = "Annotations";
        private bool istagPopupOpen;
        private bool tagPopupRealOpen;
        private ObservableCollection<TagItem> tagCollections;
        private bool leftSidePanelVisible = true;
        private int selectedTag;
        /// <summary>
        /// Starts true, so on first load annotations that have no tag are included.
        /// </summary>
        private bool isNotagChecked = true;
        private string newTagTitle;
        private string tagNameText;
        private string selectedFilter;
        private string noAnnotationTip;
        private ObservableCollection<Annotation> annotationCollections;
        private bool isIncludeHighlights;
        private bool isShareAvailable;

        public Uri ImgUri = new Uri(@"../Assets/AllTag.png", UriKind.Relative);
        #endregion

        #region Property
        public Visibility TagBoardVisible
        {
            get { return tagBoardVisible; }
            private set
            {
                this.SetProperty(ref tagBoardVisible, value);
            }
        }

        public Visibility NewTagBoardVisible
        {
            get { return newTagBoardVisible; }
            private set
            {
                this.SetProperty(ref newTagBoardVisible, value);
            }
        }

        public ObservableCollection<RecentHistoryItem> HistoryPublications
        {
            get { return historyPublications; }
            set
            {
                SetProperty(ref historyPublications, value);
            }
        }

        public bool IsHistoryPopupOpen
        {
            get { return isHistoryPopupOpen; }
            set
            {
                SetProperty(ref isHistoryPopupOpen, value);
            }
        }

        public Visibility IsOrphanPageVisible
        {
            get { return isOrphanPageVisible; }
            set
            {
                SetProperty(ref isOrphanPageVisible, value);
            }
        }

        public Annotation OrphanAnnotation
        {
            get { return orphanAnnotation; }
            set
            {
                SetProperty(ref orphanAnnotation, value);
            }
        }

        public string AnnotationPageTitle
        {
            get { return annotationPageTitle; }
            set
            {
                SetProperty(ref annotationPageTitle, value);
            }
        }

        public bool IstagPopupOpen
        {
            get { return istagPopupOpen; }
            set
            {
                SetProperty(ref istagPopupOpen, value);
            }
        }

        public bool TagPopupRealOpen
        {
            get { return tagPopupRealOpen; }
            set
            {
                SetProperty(ref tagPopupRealOpen, value);
            }
        }

        public ObservableCollection<TagItem> TagCollections
        {
            get { return tagCollections; }
            private set
            {
                SetProperty(ref tagCollections, value);
            }
        }

        public bool LeftSidePanelVisible
        {
            get { return leftSidePanelVisible; }
            private set
            {
                SetProperty(ref leftSidePanelVisible, value);
            }
        }

        public int SelectedTag
        {
            get { return selectedTag; }
            set
            {
                SetProperty(ref selectedTag, value);
            }
        }

        /// <summary>
        /// Stands for the "no tag" pseudo-entry. GetAllTagStatue counts it as one extra tag.
        /// </summary>
        public bool IsNotagChecked
        {
            get { return isNotagChecked; }
            set
            {
                SetProperty(ref isNotagChecked, value);
                // FilterData runs on every assignment, even when the value is unchanged. Setting
                // this from CheckAllTags therefore triggers exactly one refresh, after all the
                // tags have been updated.
                this.FilterData();
            }
        }

        /// <summary>
        /// Guid.Empty means the tag form is in create mode; any other value is the id of the tag
        /// being edited. NewTag branches on this value.
        /// </summary>
        private Guid EditTagID { get; set; }

        public string NewTagTitle
        {
            get { return newTagTitle; }
            set
            {
                SetProperty(ref newTagTitle, value);
            }
        }

        public string TagNameText
        {
            get { return tagNameText; }
            set
            {
                SetProperty(ref tagNameText, value);
            }
        }

        public string SelectedFilter
        {
            get
            {
                return selectedFilter;
            }

            set
            {
                SetProperty(ref selectedFilter, value);
                // The list is re-queried on every assignment. OnNavigatedTo relies on this to load
                // the first page of results.
                this.FilterData();
            }
        }

        public string NoAnnotationTip
        {
            get
            {
                return noAnnotationTip;
            }

            set
            {
                SetProperty(ref noAnnotationTip, value);
            }
        }

        public DelegateCommand InvisibleOrphanPageCommand { get; private set; }

        public DelegateCommand DeleteAnnotationCommand { get; private set; }

        public ObservableCollection<Annotation> AnnotationCollections
        {
            get { return annotationCollections; }
            private set
            {
                SetProperty(ref annotationCollections, value);
            }
        }

        public bool IsIncludeHighlight
        {
            get { return isIncludeHighlights; }
            set
            {
                SetProperty(ref isIncludeHighlights, value);
            }
        }

        public bool IsShareAvailable
        {
            get { return isShareAvailable; }
            set
            {
                SetProperty(ref isShareAvailable, value);
            }
        }

        /// <summary>
        /// Holds the last search term. It is passed to every later FilterData call, so the search
        /// stays applied when the type filter or tag checks change.
        /// </summary>
        private string KeyWords { get; set; }
        #endregion

        #region Command 
        public DelegateCommand TagMenuCommand { get; private set; }
        public DelegateCommand GoHomeCommand { get; private set; }
        public DelegateCommand NewTagBoardOpenedCommand { get; private set; }
        public DelegateCommand CancelAddTagCommand { get; private set; }
        public DelegateCommand NewTagCommand { get; private set; }
        public DelegateCommand HistoryCommand { get; private set; }
        #endregion

        #region Ctor
        public AnnotationsPageViewModel()
        {
            GoHomeCommand = new DelegateCommand(GoHome);
            TagMenuCommand = new DelegateCommand(TagMenuBoardOpened);
            NewTagBoardOpenedCommand = new DelegateCommand(NewTagBoardOpened);

            CancelAddTagCommand = new DelegateCommand(CancelAddTag);
            NewTagCommand = new DelegateCommand(NewTag);
            HistoryCommand = new DelegateCommand(RecentHistoryToContent);
            // Hides the orphan view and restores the default page title.
            InvisibleOrphanPageCommand = new DelegateCommand(() =>
            {
                IsOrphanPageVisible = Visibility.Collapsed;
                AnnotationPageTitle = "Annotations";
            });
            DeleteAnnotationCommand = new DelegateCommand(DeleteOrphanAnnotation);
        }

        /// <summary>
        /// After the user confirms, the annotation currently shown in the orphan view is deleted by
        /// its code and book id. The list is then refreshed and the orphan view hidden. Unlike
        /// InvisibleOrphanPageCommand, this does not reset AnnotationPageTitle.
        /// </summary>
        private void DeleteOrphanAnnotation()
        {
            if (ServiceFactory.GetService<INotificationService>().Confirm("Delete orphaned annotation? ", string.Empty))
            {
                AnnotationUtil.Instance.DeleteAnnotation(OrphanAnnotation.AnnotationCode, OrphanAnnotation.BookId);
                FilterData();
                this.IsOrphanPageVisible = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Opens the tag popup on the tag list board rather than the new-tag form.
        /// </summary>
        private void TagMenuBoardOpened()
        {
            this.IstagPopupOpen = true;
            this.TagPopupRealOpen = true;
            SwitchAnnoAndTag(true);
        }
        #endregion

        #region Method
        private void GoHome()
        {
            ServiceFactory.GetService<IRegionManager>().RequestNavigate("MainRegion",
                new Uri("MyPublication", UriKind.Relative));
        }

        /// <summary>
        /// Puts the form into create mode: the first color is preselected, EditTagID is cleared so
        /// NewTag adds instead of updating, and the name box is emptied.
        /// </summary>
        private void NewTagBoardOpened()
        {
            SwitchAnnoAndTag(false);

            SelectedTag = 0;
            EditTagID = Guid.Empty;
            NewTagTitle = Resources.NewTagTitle;
            TagNameText = string.Empty;
        }

        private void CancelAddTag()
        {
            SwitchAnnoAndTag(true);
        }

        /// <summary>
        /// Does nothing unless a name was entered and a color index is selected. SelectedTag is -1
        /// when EditDialogOpen could not match the tag's color. A created tag is appended already
        /// checked, without a refresh. An edited tag replaces its entry while keeping that entry's
        /// check state, and then the list is re-filtered, since tag data shown on annotations may
        /// have changed. Both paths return the popup to the tag list.
        /// </summary>
        private void NewTag()
        {
            if (!string.IsNullOrEmpty(TagNameText) && SelectedTag > -1)
            {
                if (EditTagID == Guid.Empty)
                {
                    var newTag = AnnCategoryTagUtil.Instance.AddAndReturnTag(TagNameText, AnnotationTools.TagColors[SelectedTag].ColorValue);
                    var newTagItem = new TagItem { Tag = newTag, IsCheck = true };
                    TagCollections.Add(newTagItem);
                }
                else
                {
                    var updated = AnnCategoryTagUtil.Instance.UpdateAndReturnTag(this.EditTagID, TagNameText, AnnotationTools.TagColors[SelectedTag].ColorValue);
                    var toUpdateIdx = TagCollections.ToList().FindIndex(x => x.Tag.TagId == EditTagID);
                    if (toUpdateIdx > -1)
                    {
                        // The entry is replaced with a new TagItem instead of being mutated, so
                        // the ObservableCollection raises a change for that slot.
                        TagCollections[toUpdateIdx] = new Infrastructure.Model.TagItem { Tag = updated, IsCheck = TagCollections[toUpdateIdx].IsCheck };
                        FilterData();
                    }
                }
                this.SwitchAnnoAndTag(true);
            }
        }

        /// <summary>
        /// When the history lookup returns null or nothing, HistoryPublications keeps whatever it
        /// held before. The popup opens either way.
        /// </summary>
        private void RecentHistoryToContent()
        {
            var recentPublications = PublicationContentUtil.Instance.GetRecentHistory(10, false, false);

            if (recentPublications != null && recentPublications.Count != 0)
            {
                HistoryPublications = new ObservableCollection<RecentHistoryItem>(recentPublications);
            }
            IsHistoryPopupOpen = true;
        }

        public void HistoryItemClick(RecentHistoryItem item)
        {
            // The publication is looked up among those already loaded on the publications page and
            // is null if the book is not there. The TOC id is resolved from the history item's
            // document id, so the content page opens at that location.
            var publication = MainViewModel.Instance.PublicationsPageViewModelInstance.Publications.FirstOrDefault(o => o.BookId == item.BookId);
            var tocId = PublicationContentUtil.Instance.GetTOCIDByDocId(item.BookId, item.DOCID);
            NavigationParameters parameters = new NavigationParameters
            {
               { "navigationRecord" , new Infrastructure.Model.NavigationRecord { BookId= item.BookId ,TOCId = tocId, Type= NavigationType.History} },
               { "publicationviewModel" , publication}
            };
            ServiceFactory.GetService<IRegionManager>().RequestNavigate("MainRegion",
                new Uri("ContentPage", UriKind.Relative), parameters);
        }


        /// <summary>
        /// Passing true shows the tag list and false shows the new/edit form. The popup is forced
        /// open in both cases.
        /// </summary>
        private void SwitchAnnoAndTag(bool isAnnotation)
        {
            this.IstagPopupOpen = true;
            this.NewTagBoardVisible = isAnnotation ? Visibility.Collapsed : Visibility.Visible;
            this.TagBoardVisible = isAnnotation ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Compares the number of checked entries, tags plus the "no tag" entry, against the number
        /// of tags plus one. Example with 3 tags: none checked gives 0, so None; 2 tags plus "no
        /// tag" gives 3, which is less than 4, so NotSure; all 3 plus "no tag" gives 4, so All.
        /// </summary>
        public ThreeStatue GetAllTagStatue()
        {
            var toRtn = ThreeStatue.NotSure;
            var checkedTags = this.TagCollections.Where(tag => tag.IsCheck);
            var allCnt = checkedTags.Count() + (this.IsNotagChecked ? 1 : 0);
            if (allCnt == 0) toRtn = ThreeStatue.None;
            else if (allCnt < this.TagCollections.Count + 1) toRtn = ThreeStatue.NotSure;
            else if (allCnt == this.TagCollections.Count + 1) toRtn = ThreeStatue.All;
            return toRtn;
        }

        /// <summary>
        /// Each tag's flag is set directly, so no refresh happens per tag. The single refresh comes
        /// from the IsNotagChecked setter at the end.
        /// </summary>
        public void CheckAllTags(bool isCheck)
        {
            foreach (var tag in this.TagCollections)
            {
                tag.IsCheck = isCheck;
            }
            this.IsNotagChecked = isCheck;
        }

        /// <summary>
        /// Opens the form in edit mode for the given tag. SelectedTag becomes the index of the
        /// tag's color in AnnotationTools.TagColors, or -1 if that color is not in the list, in
        /// which case NewTag will not save until a color is picked.
        /// </summary>
        public void EditDialogOpen(Guid guid)
        {
            this.SwitchAnnoAndTag(false);
            var tag = this.TagCollections.FirstOrDefault(x => x.Tag.TagId == guid);

            SelectedTag = AnnotationTools.TagColors.FindIndex(x => x.ColorValue == tag.Tag.Color);
            EditTagID = guid;
            NewTagTitle = Resources.EditTagTitle;
            TagNameText = tag.Tag.Title;
        }

        /// <summary>
        /// The tag is removed locally and the list refreshed only when the user confirms and the
        /// tag is present in TagCollections. The popup is reopened whether or not the user
        /// confirmed.
        /// </summary>
        public void DeleteTag(Guid guid)
        {
            if (ServiceFactory.GetService<INotificationService>().Confirm(Resources.DeleteTagConfirmMessage))
            {
                AnnCategoryTagUtil.Instance.DeleteTag(guid);
                var toDelete = this.TagCollections.FirstOrDefault(x => x.Tag.TagId == guid);
                if (toDelete != null)
                {
                    TagCollections.Remove(toDelete);
                    FilterData();
                }
            }
            IstagPopupOpen = true;
        }
        #endregion

        /// <summary>
        /// Maps the filter string to an AnnotationType and collects the ids of the checked tags. It
        /// then asks AnnotationUtil for matching annotations, using the "no tag" flag and the
        /// current keywords.
        /// </summary>
        public void FilterData()
        {
            AnnotationType annType = AnnotationType.All;
            switch (SelectedFilter)
            {
                case FILTER_VALUE_ALL:
                    annType = AnnotationType.All;
                    break;
                case FILTER_VALUE_NOTES:
                    annType = AnnotationType.Note;
                    break;
                case FILTER_VALUE_HIGHLIGHTS:
                    annType = AnnotationType.Highlight;
                    break;
                case FILTER_VALUE_ORPHANS:
                    annType = AnnotationType.Orphan;
                    break;
                default:
                    break;
            }
            var tagIds = this.TagCollections.Where(t => t.IsCheck).Select(t => t.Tag.TagId).ToList();
            List<Annotation> annotations = AnnotationUtil.Instance.GetAnnotations(annType, tagIds, IsNotagChecked, KeyWords, -1);

            foreach (var ann in annotations)
            {
                // Empty note text and empty tag lists are set to null, so each annotation has a
                // single value meaning "none" for these two fields.
                if (string.IsNullOrEmpty(ann.NoteText))
                {
                    ann.NoteText = null;
                }
                if (ann.CategoryTags == null || ann.CategoryTags.Count == 0)
                {
                    ann.CategoryTags = null;
                }
            }

            // An empty result leaves the collection null rather than empty.
            AnnotationCollections = (annotations == null || annotations.Count == 0) ? null : new ObservableCollection<Annotation>(annotations);

            // for NoAnnotationTip 
            var totalAnnotationCount = AnnotationUtil.Instance.GetAnnotationCount();
            // The tip depends on the total number of annotations, not the filtered count. This
            // tells "there are no annotations at all" apart from "nothing matches the filter".
            NoAnnotationTip = totalAnnotationCount == 0 ? Resources.NoAnnotation1 : Resources.NoAnnotation2;

            IsShareAvailable = AnnotationCollections != null && AnnotationCollections.Count > 0;
        }

        /// <summary>
        /// Stores the keyword, re-filters, and leaves the orphan view so the search results are
        /// visible.
        /// </summary>
        public void SearchAnnotation(string keyWord)
        {
            this.KeyWords = keyWord;
            this.FilterData();
            IsOrphanPageVisible = Visibility.Collapsed;
        }

        /// <summary>
        /// Finds the listed annotation whose code, as a string, equals the session id. It copies
        /// the edited type, note text and attached tag ids onto it, and re-queries only when
        /// AnnotationUtil reports that the update succeeded.
        /// </summary>
        public void UpdateAnnotation(AnnotationSession ann)
        {
            Annotation toUpdateAnn = this.AnnotationCollections.FirstOrDefault(x => x.AnnotationCode.ToString() == ann.Id);
            toUpdateAnn.Type = ann.Type;
            toUpdateAnn.NoteText = ann.NoteInput;
            toUpdateAnn.CategoryTagIDs = ann.AttachedTags;
            if (AnnotationUtil.Instance.UpdateAnnotation(toUpdateAnn))
            {
                this.FilterData();
            }
        }

        #region Implementation of INavigationAware & IRegionMemberLifetime

        /// <summary>
        /// Always returns true, so navigation to this view may reuse the current instance. Because
        /// KeepAlive is false, the region removes the instance once it is navigated away from.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext) { }


        /// <summary>
        /// Applies tag changes made elsewhere to TagCollections; a null item is ignored. New
        /// appends without a refresh. Edit replaces the matching entry but keeps its check state.
        /// Delete removes the entry. Both Edit and Delete refresh only when the tag id is found.
        /// </summary>
        public void UpdateTagCollections(TagItem tagItem, TagEditEnum tagEditEnum)
        {
            if (tagItem != null)
            {
                switch (tagEditEnum)
                {
                    case TagEditEnum.New:
                        {
                            TagCollections.Add(tagItem);
                        }
                        break;
                    case TagEditEnum.Edit:
                        {
                            var toUpdateIdx = TagCollections.ToList().FindIndex(x => x.Tag.TagId == tagItem.Tag.TagId);
                            if (toUpdateIdx > -1)
                            {
                                TagCollections[toUpdateIdx] = new Infrastructure.Model.TagItem { Tag = tagItem.Tag, IsCheck = TagCollections[toUpdateIdx].IsCheck };
                                FilterData();
                            }
                        }
                        break;
                    case TagEditEnum.Delete:
                        {
                            var toDeleteIdx = TagCollections.ToList().FindIndex(x => x.Tag.TagId == tagItem.Tag.TagId);
                            if (toDeleteIdx > -1)
                            {
                                TagCollections.RemoveAt(toDeleteIdx);
                                FilterData();
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Moves a tag one place within TagCollections by swapping it with its neighbor. "Up" moves
        /// it toward the front, and any other direction moves it toward the back. Example: with [A,
        /// B, C], "Up" on B gives [B, A, C], and "Up" on A changes nothing. This changes only the
        /// in-memory order; TagOrderChanged saves it.
        /// </summary>
        public void SortTagCollection(Guid tagid, string Direction)
        {
            if (Direction == "Up")
            {
                var currentTag = this.TagCollections.Where(x => x.Tag.TagId == tagid).SingleOrDefault();
                int currentIndex = this.TagCollections.IndexOf(currentTag);
                if (currentIndex != 0)
                {
                    var preTag = this.TagCollections[currentIndex - 1];
                    this.TagCollections[currentIndex - 1] = currentTag;
                    this.TagCollections[currentIndex] = preTag;
                }
            }
            else
            {
                var currentTag = this.TagCollections.Where(x => x.Tag.TagId == tagid).SingleOrDefault();
                int currentIndex = this.TagCollections.IndexOf(currentTag);
                if (currentIndex < TagCollections.Count - 1)
                {
                    var afterTag = this.TagCollections[currentIndex + 1];
                    this.TagCollections[currentIndex + 1] = currentTag;
                    this.TagCollections[currentIndex] = afterTag;
                }
            }


        }
        #endregion

        public bool KeepAlive
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the tag list from storage with every tag checked. It then sets the filter to
        /// All, which runs the first FilterData; that call depends on TagCollections already being
        /// set. Finally it asks SyncUtil to start a sync.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var tags = AnnCategoryTagUtil.Instance.GetTags();
            var tagItems = tags.Select(tag => new TagItem { Tag = tag, IsCheck = true });
            this.TagCollections = new ObservableCollection<TagItem>(tagItems);
            this.SelectedFilter = FILTER_VALUE_ALL;
            SyncUtil.Instance.RequestSyncAction();
        }

        /// <summary>
        /// Passes the tags to AnnCategoryTagUtil.Sort in their current display order.
        /// </summary>
        public void TagOrderChanged()
        {
            var tagToBUpdate = this.TagCollections.Select(x => x.Tag).ToList();
            AnnCategoryTagUtil.Instance.Sort(tagToBUpdate);
        }
        /// <summary>
        /// Deletes the annotation by id and book id, then re-queries so the list and the
        /// empty-state tip reflect the removal.
        /// </summary>
        public void DeleteAnnotation(Guid id, int bookId)
        {
            AnnotationUtil.Instance.DeleteAnnotation(id, bookId);
            FilterData();
        }
    }
}
