using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Newtonsoft.Json;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.JsonConvertEntity;
using ZalsaRen.Red.WPF.Module.Properties;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    /// <summary>
    /// The content page of one title: its TOC, index and annotations, and the document shown. A
    /// selection is stored as the id of the document's wrapper (HtmlTools.PageSplit) and character
    /// offsets in its text, which the page template's script reports and draws.
    /// </summary>
    public class ContentPageViewModel : BindableBase
    {
        private List<BreadcrumbNav> toc = new List<BreadcrumbNav>();
        private List<IndexEntry> indexEntries = new List<IndexEntry>();
        private ObservableCollection<BreadcrumbNav> breadcrumbNavs;
        private ObservableCollection<IndexMenuItem> indexMenuItems;
        private ObservableCollection<Annotation> annotationCollections;
        private ObservableCollection<TagItem> tagFilterList;
        private bool isNotagChecked = true;
        private AnnotationType annotationType = AnnotationType.All;
        private string contentHtml;
        private string documentHtml;
        private PublicationViewModel publication;

        /// <summary>
        /// Subscribes to font size changes, which show the document again at the new size.
        /// </summary>
        public ContentPageViewModel()
        {
            GoBackCommand = new DelegateCommand(GoBack);
            IoCContainer.Instance.ResolveInterface<IEventAggregator>().GetEvent<ContentFontSizeChangeEvent>().Subscribe(OnContentFontSizeChanged);
        }

        /// <summary>
        /// The title read; the page sets it on navigation and binds its title and details command.
        /// </summary>
        public PublicationViewModel Publication
        {
            get { return publication; }
            set { SetProperty(ref publication, value); }
        }

        /// <summary>
        /// The id of the title read.
        /// </summary>
        public int BookId { get; private set; }

        /// <summary>
        /// The TOC id of the document shown.
        /// </summary>
        public int CurrentTocId { get; private set; }

        /// <summary>
        /// The text of the last selection or of the highlight clicked.
        /// </summary>
        public string SelectedText { get; private set; }

        /// <summary>
        /// The annotation the page scrolls to once the document has loaded; the page clears it.
        /// </summary>
        public Annotation TargetAnnotation { get; set; }

        /// <summary>
        /// Why the page goes to <see cref="TargetAnnotation"/>: AddNote and AddTag open its editor.
        /// </summary>
        public NavigationType TargetType { get; private set; }

        /// <summary>
        /// The TOC entries shown: the top ones and the children of expanded ones.
        /// </summary>
        public ObservableCollection<BreadcrumbNav> BreadcrumbNavs
        {
            get { return breadcrumbNavs; }
            private set { SetProperty(ref breadcrumbNavs, value); }
        }

        /// <summary>
        /// The title's index.
        /// </summary>
        public ObservableCollection<IndexMenuItem> IndexMenuItems
        {
            get { return indexMenuItems; }
            private set { SetProperty(ref indexMenuItems, value); }
        }

        /// <summary>
        /// The title's annotations that pass the type and tag filters.
        /// </summary>
        public ObservableCollection<Annotation> AnnotationCollections
        {
            get { return annotationCollections; }
            private set { SetProperty(ref annotationCollections, value); }
        }

        /// <summary>
        /// Every tag, checked when annotations with it are listed.
        /// </summary>
        public ObservableCollection<TagItem> TagFilterList
        {
            get { return tagFilterList; }
            private set { SetProperty(ref tagFilterList, value); }
        }

        /// <summary>
        /// Whether untagged annotations are listed; setting it filters again.
        /// </summary>
        public bool IsNotagChecked
        {
            get { return isNotagChecked; }
            set
            {
                SetProperty(ref isNotagChecked, value);
                FilterAnnotationData();
            }
        }

        /// <summary>
        /// The kind of annotations listed; setting it filters again.
        /// </summary>
        public AnnotationType AnnotationType
        {
            get { return annotationType; }
            set
            {
                SetProperty(ref annotationType, value);
                FilterAnnotationData();
            }
        }

        /// <summary>
        /// The document shown, wrapped by HtmlTools.PageSplit, for WebBrowserBindingHelper.Html.
        /// </summary>
        public string ContentHtml
        {
            get { return contentHtml; }
            private set { SetProperty(ref contentHtml, value); }
        }

        /// <summary>
        /// Goes back to My loose-leafs.
        /// </summary>
        public DelegateCommand GoBackCommand { get; private set; }

        /// <summary>
        /// Loads a title's TOC, index, tags and annotations and shows the document the record
        /// names: an annotation for AnnotationOrganiser (its code in Tag), else its TOC entry; with
        /// no record, the first document.
        /// </summary>
        public void Open(int bookId, NavigationRecord record)
        {
            BookId = bookId;
            toc = PublicationContentUtil.Instance.GetTableOfContents(bookId);
            ShowTocEntries();
            indexEntries = PublicationContentUtil.Instance.GetIndexEntries(bookId);
            IndexMenuItems = new ObservableCollection<IndexMenuItem>(indexEntries.Select(e => new IndexMenuItem { Title = e.Title, FileName = e.FileName, IsHeader = e.IsHeader, Index = e.Index }));
            TagFilterList = new ObservableCollection<TagItem>(AnnCategoryTagUtil.Instance.GetTags().Select(t => new TagItem { Tag = t, IsCheck = true }));
            IsNotagChecked = true;

            var annotation = record != null && record.Type == NavigationType.AnnotationOrganiser
                ? FindAnnotation(record.Tag as string)
                : null;
            if (annotation != null)
            {
                GotoAnnotation(annotation, NavigationType.Annotation);
                return;
            }
            var first = toc.FirstOrDefault(e => !string.IsNullOrEmpty(e.FileName));
            OpenToc(record != null ? record.TOCId : first == null ? 0 : first.TocId);
        }

        /// <summary>
        /// A TOC entry picked: one with children is expanded or collapsed, one with a document
        /// shows it.
        /// </summary>
        public Task BreadcrumItemExpandStatueChange(BreadcrumbNav item)
        {
            if (item.HasChildren)
            {
                item.IsExpanded = !item.IsExpanded;
                ShowTocEntries();
            }
            if (!string.IsNullOrEmpty(item.FileName))
            {
                OpenToc(item.TocId);
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// An index entry picked: shows its document and tells the index list to scroll to it.
        /// </summary>
        public Task CurrentSectedIndexChanged(IndexMenuItem item)
        {
            var entry = indexEntries.FirstOrDefault(e => e.FileName == item.FileName && e.TocId != 0);
            if (entry != null)
            {
                OpenToc(entry.TocId);
            }
            IoCContainer.Instance.ResolveInterface<IEventAggregator>().GetEvent<IndexChangedEvent>().Publish(item);
            return Task.FromResult(0);
        }

        /// <summary>
        /// Shows the document of a TOC entry, or the page-not-found text when it has none, and
        /// records the visit in the recent history.
        /// </summary>
        public void OpenToc(int tocId)
        {
            CurrentTocId = tocId;
            var html = PublicationContentUtil.Instance.GetDocumentHtml(BookId, tocId);
            documentHtml = HtmlTools.PageSplit(string.IsNullOrEmpty(html) ? "<p>" + Resources.PageNotFound + "</p>" : html, tocId);
            ShowDocument();
            PublicationContentUtil.Instance.AddRecentHistory(BookId, tocId);
        }

        /// <summary>
        /// Shows the annotation's document again so the page draws the highlights and scrolls to
        /// it; for AddNote and AddTag the page then opens its editor.
        /// </summary>
        public Annotation GotoAnnotation(Annotation annotation, NavigationType type)
        {
            TargetAnnotation = annotation;
            TargetType = type;
            OpenToc(annotation.TocId);
            return annotation;
        }

        /// <summary>
        /// Checks or unchecks every tag and the untagged option, then filters once.
        /// </summary>
        public void CheckAllTags(bool isCheck)
        {
            foreach (var tag in TagFilterList)
            {
                tag.IsCheck = isCheck;
            }
            IsNotagChecked = isCheck;
        }

        /// <summary>
        /// All when every tag and the untagged option are checked, None when none is, else NotSure.
        /// </summary>
        public ThreeStatue GetAllTagStatue()
        {
            var checkedCount = TagFilterList.Count(t => t.IsCheck) + (IsNotagChecked ? 1 : 0);
            if (checkedCount == 0)
            {
                return ThreeStatue.None;
            }
            return checkedCount == TagFilterList.Count + 1 ? ThreeStatue.All : ThreeStatue.NotSure;
        }

        /// <summary>
        /// Lists the title's annotations of the chosen kind with a checked tag, or untagged when
        /// that option is checked.
        /// </summary>
        public void FilterAnnotationData()
        {
            if (TagFilterList == null)
            {
                return;
            }
            var tagIds = TagFilterList.Where(t => t.IsCheck).Select(t => t.Tag.TagId).ToList();
            AnnotationCollections = new ObservableCollection<Annotation>(AnnotationUtil.Instance.GetAnnotations(AnnotationType, tagIds, IsNotagChecked, null, BookId));
        }

        /// <summary>
        /// Reads the tags again after the annotation popup added, changed, deleted or moved one;
        /// a new tag is checked, the others keep their check.
        /// </summary>
        public void RefreshTags()
        {
            var uncheckedIds = TagFilterList.Where(t => !t.IsCheck).Select(t => t.Tag.TagId).ToList();
            TagFilterList = new ObservableCollection<TagItem>(AnnCategoryTagUtil.Instance.GetTags().Select(t => new TagItem { Tag = t, IsCheck = !uncheckedIds.Contains(t.TagId) }));
            FilterAnnotationData();
        }

        /// <summary>
        /// Keeps a selection of the document shown (its text, HTML and offsets in the document's
        /// text) as the data of a new annotation.
        /// </summary>
        public void Select(string text, string html, int start, int end)
        {
            SelectedText = text;
            HtmlTools.SaveSelectHtml(html);
            var entry = toc.FirstOrDefault(e => e.TocId == CurrentTocId);
            var docId = entry == null ? null : entry.DocId;
            var fileName = entry == null ? null : entry.FileName;
            var root = "tocId" + CurrentTocId + ":";
            AnnotationTools.SaveDocInfo(CurrentTocId.ToString(), docId, fileName, root + start, docId, fileName, root + end);
            AnnotationTools.GetAnnotationData().HighlightText = text;
        }

        /// <summary>
        /// A highlight clicked: its annotation, whose text becomes the selection; null when unknown.
        /// </summary>
        public Annotation SelectAnnotation(string annotationCode)
        {
            var annotation = FindAnnotation(annotationCode);
            if (annotation != null)
            {
                SelectedText = annotation.HighlightText;
                HtmlTools.SaveSelectHtml(SharingTools.ReplaceEscapeCharacter(annotation.HighlightText));
            }
            return annotation;
        }

        /// <summary>
        /// Stores what the annotation popup reports: AddAnnotation adds the selection with the
        /// popup's data (AnnotationTools), EditAnnotation and ModifyHilight save that data on the
        /// annotation, DeleteAnnotation deletes it. The list is filtered again and the document
        /// shown again with its highlights.
        /// </summary>
        public void ApplyAnnotationChange(ContextMenuStatue statue, AnnotationJson annotationJson)
        {
            Annotation changed = null;
            switch (statue)
            {
                case ContextMenuStatue.AddAnnotation:
                    changed = AddAnnotation(AnnotationTools.GetAnnotationData());
                    break;
                case ContextMenuStatue.EditAnnotation:
                    changed = UpdateAnnotation(AnnotationTools.GetAnnotationData());
                    break;
                case ContextMenuStatue.ModifyHilight:
                    changed = UpdateAnnotation(AnnotationTools.GetModifyData());
                    break;
                case ContextMenuStatue.DeleteAnnotation:
                    AnnotationUtil.Instance.DeleteAnnotation(Guid.Parse(annotationJson.ID), BookId);
                    break;
                default:
                    return;
            }
            FilterAnnotationData();
            TargetAnnotation = changed;
            TargetType = NavigationType.Annotation;
            ShowDocument();
        }

        /// <summary>
        /// The highlights of the document shown, as JSON for the page's drawAnnotations script.
        /// </summary>
        public string GetHighlightsJson()
        {
            var highlights = AnnotationUtil.Instance.GetAnnotationsOfTitle(BookId)
                .Where(a => a.TocId == CurrentTocId && a.Status == AnnotationStatusEnum.Normal)
                .Select(a => new
                {
                    id = a.AnnotationCode.ToString(),
                    root = a.StartXpath,
                    start = a.StartOffset,
                    end = a.EndOffset,
                    color = a.CategoryTags.Count > 0 ? a.CategoryTags[0].Color : "#ffff00"
                });
            return JsonConvert.SerializeObject(highlights);
        }

        /// <summary>
        /// A term's legal definition from the title's dictionary in the Dictionary template, or
        /// the NoLegalDefine text there.
        /// </summary>
        public string GetLegalDefinitionHtml(string term)
        {
            var definition = DictionaryUtil.GetDefinition(BookId, term);
            var body = definition == null
                ? "<p>" + Resources.NoLegalDefine + "</p>"
                : "<p class='term'>" + SharingTools.ReplaceEscapeCharacter(term) + "</p><p>" + SharingTools.ReplaceEscapeCharacter(definition) + "</p>";
            return HtmlTools.DictionaryTemplateToString().Replace("#BODY#", body);
        }

        /// <summary>
        /// A recent document picked: shown here when it is of this title, else the content page
        /// opens on its title.
        /// </summary>
        public void HistoryItemClick(RecentHistoryItem item)
        {
            var tocId = PublicationContentUtil.Instance.GetTOCIDByDocId(item.BookId, item.DOCID);
            if (item.BookId == BookId)
            {
                OpenToc(tocId);
                return;
            }
            var parameters = new NavigationParameters
            {
                { "navigationRecord", new NavigationRecord { BookId = item.BookId, TOCId = tocId, Type = NavigationType.History } },
                { "publicationviewModel", MainViewModel.Instance.PublicationsPageViewModelInstance.Publications.FirstOrDefault(p => p.BookId == item.BookId) }
            };
            ServiceFactory.GetService<IRegionManager>().RequestNavigate("MainRegion", new Uri("ContentPage", UriKind.Relative), parameters);
        }

        private void GoBack()
        {
            ServiceFactory.GetService<IRegionManager>().RequestNavigate("MainRegion", new Uri("MyPublication", UriKind.Relative));
        }

        /// <summary>
        /// The binding renders only a changed value, so the document is cleared first; the page
        /// is rendered at the saved font size.
        /// </summary>
        private void ShowDocument()
        {
            ContentHtml = null;
            ContentHtml = documentHtml;
        }

        private void OnContentFontSizeChanged(double fontSize)
        {
            ShowDocument();
        }

        /// <summary>
        /// Shows the top entries and, in file order, the children of expanded entries.
        /// </summary>
        private void ShowTocEntries()
        {
            var open = new HashSet<int>();
            var shown = new List<BreadcrumbNav>();
            foreach (var entry in toc)
            {
                if (entry.Level == 0 || open.Contains(entry.ParentId))
                {
                    shown.Add(entry);
                    if (entry.IsExpanded)
                    {
                        open.Add(entry.TocId);
                    }
                }
            }
            BreadcrumbNavs = new ObservableCollection<BreadcrumbNav>(shown);
        }

        /// <summary>
        /// The annotation of the title read with the given code; null when there is none.
        /// </summary>
        private Annotation FindAnnotation(string annotationCode)
        {
            return AnnotationUtil.Instance.GetAnnotationsOfTitle(BookId).FirstOrDefault(a => a.AnnotationCode.ToString() == annotationCode);
        }

        private Annotation AddAnnotation(AnnotationSession data)
        {
            return AnnotationUtil.Instance.AddAnnotation(new Annotation
            {
                AnnotationCode = Guid.Parse(data.Id),
                BookId = BookId,
                TocId = CurrentTocId,
                Type = data.Type,
                HighlightText = data.HighlightText,
                NoteText = data.NoteInput,
                CategoryTagIDs = data.AttachedTags,
                StartDocId = data.StartDocId,
                StartXpath = data.StartXpath,
                StartOffset = data.StartOffset,
                EndDocId = data.EndDocId,
                EndXpath = data.EndXpath,
                EndOffset = data.EndOffset
            });
        }

        private Annotation UpdateAnnotation(AnnotationSession data)
        {
            var annotation = FindAnnotation(data.Id);
            if (annotation != null)
            {
                annotation.Type = data.Type;
                annotation.NoteText = data.NoteInput;
                annotation.CategoryTagIDs = data.AttachedTags;
                AnnotationUtil.Instance.UpdateAnnotation(annotation);
            }
            return annotation;
        }
    }
}
