/*
 * Drives the content page view model over a small title written to disk: table-of-contents
 * navigation, adding, editing, listing and deleting annotations, tag filtering, index, history and
 * organiser navigation, legal definitions and zoom keys. Every test starts with OpenTitle, so each
 * gets a fresh database, a new event aggregator and a newly opened book 7. Singletons such as
 * PublicationContentUtil, AnnotationTools, AnnCategoryTagUtil and SettingsUtil are reached through
 * Instance and read that database. Adding an annotation takes two steps.
 * AnnotationTools.SaveAttachedData stores the note, tags and type under an ID, then
 * ApplyAnnotationChange applies a context-menu action to the current selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.PubSubEvents;
using Xunit;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.JsonConvertEntity;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.Tests
{
    public class ContentPageTests
    {
        /// <summary>
        /// Also names the Publications subfolder, so Open(BookId) finds the files OpenTitle writes
        /// there.
        /// </summary>
        private const int BookId = 7;

        /// <summary>
        /// An unpacked title: a chapter with a document and a child section with its own document.
        /// </summary>
        private static ContentPageViewModel OpenTitle()
        {
            // The returned directory's Root is where the publication folder is created.
            var dir = TestDatabase.Create();
            // Registered before the view model is built; the index and zoom tests resolve this
            // same instance to subscribe or publish.
            IoCContainer.Instance.RegisterInstance<IEventAggregator>(new EventAggregator());
            var folder = Path.Combine(dir.Root, "Publications", BookId.ToString());
            Directory.CreateDirectory(folder);
            // Entry 2 has ParentId 1, so the section sits under the chapter and only entry 1 shows
            // among the breadcrumbs until it is expanded.
            File.WriteAllText(Path.Combine(folder, "toc.json"),
                "[{\"TocId\":1,\"ParentId\":0,\"Title\":\"Chapter\",\"GuideCard\":\"Card\",\"DocId\":\"d1\",\"FileName\":\"d1.html\"}," +
                "{\"TocId\":2,\"ParentId\":1,\"Title\":\"Section\",\"GuideCard\":\"Card\",\"DocId\":\"d2\",\"FileName\":\"d2.html\"}]");
            File.WriteAllText(Path.Combine(folder, "d1.html"), "<p>Chapter text</p>");
            File.WriteAllText(Path.Combine(folder, "d2.html"), "<p>Section text</p>");
            // The single index entry points at d2.html, so choosing it opens TocId 2.
            File.WriteAllText(Path.Combine(folder, "index.json"), "[{\"index\":\"S\",\"title\":\"Section\",\"fileName\":\"d2.html\",\"isHeader\":false}]");
            // The definition holds angle brackets so the definition test can check they come back
            // escaped.
            File.WriteAllText(Path.Combine(folder, "dictionary.json"), "[{\"term\":\"Hearsay\",\"definition\":\"Said <out> of court.\"}]");
            var viewModel = new ContentPageViewModel();
            // With no navigation record the page opens the first entry, so ContentHtml starts with
            // the chapter text.
            viewModel.Open(BookId, null);
            return viewModel;
        }

        [Fact]
        public async Task PickingATocEntryShowsItsDocumentAndRecordsTheVisit()
        {
            var viewModel = OpenTitle();
            Assert.Contains("Chapter text", viewModel.ContentHtml);
            Assert.Equal(new[] { 1 }, viewModel.BreadcrumbNavs.Select(e => e.TocId));

            // Expanding the root entry brings its child into BreadcrumbNavs; the child is then
            // picked by TocId.
            await viewModel.BreadcrumItemExpandStatueChange(viewModel.BreadcrumbNavs[0]);
            await viewModel.BreadcrumItemExpandStatueChange(viewModel.BreadcrumbNavs.Single(e => e.TocId == 2));

            Assert.Equal(2, viewModel.CurrentTocId);
            // The document is wrapped in a div whose id is tocId plus the entry number, the same
            // root name the highlight JSON uses.
            Assert.Contains("<div id='tocId2'", viewModel.ContentHtml);
            Assert.Contains("Section text", viewModel.ContentHtml);
            // Open recorded d1 and this pick recorded d2, so asking for one recent item returns
            // the newest, d2.
            Assert.Equal("d2", PublicationContentUtil.Instance.GetRecentHistory(1).Single().DOCID);
        }

        [Fact]
        public void AnAnnotationAddedFromTheMenuIsListedAndGoneTo()
        {
            var viewModel = OpenTitle();
            viewModel.OpenToc(2);
            // Selects the word Section at characters 0 to 7, its length, which the highlight JSON
            // reports as start and end.
            viewModel.Select("Section", "Section", 0, 7);
            var id = Guid.NewGuid().ToString();
            // Saved before the menu action so the added annotation picks up this note and the Note
            // type.
            AnnotationTools.SaveAttachedData(id, new List<Guid>(), "my note", AnnotationType.Note);

            viewModel.ApplyAnnotationChange(ContextMenuStatue.AddAnnotation, new AnnotationJson { ID = id, IsNote = true });

            var listed = Assert.Single(viewModel.AnnotationCollections);
            Assert.Equal(id, listed.AnnotationCode.ToString());
            Assert.Equal("Section", listed.HighlightText);
            Assert.Equal("my note", listed.NoteText);
            Assert.Contains("\"root\":\"tocId2\",\"start\":0,\"end\":7", viewModel.GetHighlightsJson());

            // Moving to entry 1 first shows GotoAnnotation navigates back to the annotation's
            // entry 2 and keeps it as TargetAnnotation.
            viewModel.OpenToc(1);
            Assert.Same(listed, viewModel.GotoAnnotation(listed, NavigationType.Annotation));
            Assert.Equal(2, viewModel.CurrentTocId);
            Assert.Contains("Section text", viewModel.ContentHtml);
            Assert.Same(listed, viewModel.TargetAnnotation);
        }

        [Fact]
        public void UncheckingUntaggedHidesUntaggedAnnotations()
        {
            var viewModel = OpenTitle();
            var tag = AnnCategoryTagUtil.Instance.AddAndReturnTag("Key", "#ffd800");
            viewModel.Select("Chapter", "Chapter", 0, 7);
            AnnotationTools.SaveAttachedData(Guid.NewGuid().ToString(), new List<Guid>(), null, AnnotationType.Highlight);
            viewModel.ApplyAnnotationChange(ContextMenuStatue.AddAnnotation, new AnnotationJson());
            viewModel.RefreshTags();
            // One tag and the untagged option all checked give the combined state All.
            Assert.Equal(ThreeStatue.All, viewModel.GetAllTagStatue());

            // The only annotation has no tags, so clearing the untagged option hides it and the
            // combined state becomes NotSure.
            viewModel.IsNotagChecked = false;

            Assert.Empty(viewModel.AnnotationCollections);
            Assert.Equal(ThreeStatue.NotSure, viewModel.GetAllTagStatue());
            // TagFilterList holds just the added tag; the untagged choice is the separate
            // IsNotagChecked flag.
            Assert.Equal(tag.TagId, viewModel.TagFilterList.Single().Tag.TagId);
        }

        [Fact]
        public async Task AnIndexEntryAHistoryItemOrAnOrganiserRecordOpensItsDocument()
        {
            var viewModel = OpenTitle();
            var scrolledTo = new List<IndexMenuItem>();
            // Collects every item the page publishes on IndexChangedEvent, so the test can see
            // which entry it scrolled to.
            IoCContainer.Instance.ResolveInterface<IEventAggregator>().GetEvent<IndexChangedEvent>().Subscribe(scrolledTo.Add);

            await viewModel.CurrentSectedIndexChanged(viewModel.IndexMenuItems.Single());
            Assert.Equal(2, viewModel.CurrentTocId);
            Assert.Same(viewModel.IndexMenuItems[0], scrolledTo.Single());

            // History from Open and the index jump includes d1, and clicking it reopens the
            // chapter.
            viewModel.HistoryItemClick(PublicationContentUtil.Instance.GetRecentHistory(10).Single(h => h.DOCID == "d1"));
            Assert.Contains("Chapter text", viewModel.ContentHtml);

            viewModel.OpenToc(2);
            viewModel.Select("Section", "Section", 0, 7);
            var code = AddFromMenu(viewModel);
            var reopened = new ContentPageViewModel();
            // The record names entry 1, but its Tag carries the annotation code, so the page opens
            // entry 2 where that annotation lives.
            reopened.Open(BookId, new NavigationRecord { BookId = BookId, TOCId = 1, Type = NavigationType.AnnotationOrganiser, Tag = code });
            Assert.Equal((2, code), (reopened.CurrentTocId, reopened.TargetAnnotation.AnnotationCode.ToString()));
        }

        [Fact]
        public void APopupEditsChangesTheNoteAndTagsThenDeletesAndDefinesATerm()
        {
            var viewModel = OpenTitle();
            var tag = AnnCategoryTagUtil.Instance.AddAndReturnTag("Key", "#ffd800");
            viewModel.RefreshTags();
            viewModel.Select("Chapter", "Chapter", 0, 7);
            var code = AddFromMenu(viewModel);

            // Re-saving under the same code with a tag and a note, then EditAnnotation, updates
            // the listed item instead of adding one.
            AnnotationTools.SaveAttachedData(code, new List<Guid> { tag.TagId }, "a note", AnnotationType.Note);
            viewModel.ApplyAnnotationChange(ContextMenuStatue.EditAnnotation, new AnnotationJson { ID = code });
            var edited = Assert.Single(viewModel.AnnotationCollections);
            Assert.Equal((AnnotationType.Note, "a note", "Key"), (edited.Type, edited.NoteText, edited.CategoryTags.Single().Title));
            // A tagged annotation takes its tag's colour in the highlight JSON.
            Assert.Contains("\"color\":\"#ffd800\"", viewModel.GetHighlightsJson());

            AnnotationTools.SaveAttachedData(code, new List<Guid>(), null, AnnotationType.Highlight);
            viewModel.ApplyAnnotationChange(ContextMenuStatue.ModifyHilight, new AnnotationJson { ID = code });
            Assert.Equal(AnnotationType.Highlight, Assert.Single(viewModel.AnnotationCollections).Type);

            viewModel.ApplyAnnotationChange(ContextMenuStatue.DeleteAnnotation, new AnnotationJson { ID = code });
            Assert.Empty(viewModel.AnnotationCollections);
            // With nothing left, the highlight JSON is an empty array.
            Assert.Equal("[]", viewModel.GetHighlightsJson());

            // The term lookup trims and ignores case, so " hearsay " finds Hearsay, and the
            // definition comes back escaped inside a paragraph.
            Assert.Contains("<p>Said &lt;out&gt; of court.</p>", viewModel.GetLegalDefinitionHtml(" hearsay "));
            // An unknown term still yields a finished page with no #BODY# marker left in it.
            Assert.DoesNotContain("#BODY#", viewModel.GetLegalDefinitionHtml("other"));
        }

        [Fact]
        public void ZoomKeysActOnlyOnAContentPageWhichShowsItsDocumentAgain()
        {
            var viewModel = OpenTitle();
            var shown = 0;
            // Counts only notifications that set ContentHtml to a non-null value, that is, each
            // time the document is shown again.
            viewModel.PropertyChanged += (s, e) => shown += e.PropertyName == nameof(viewModel.ContentHtml) && viewModel.ContentHtml != null ? 1 : 0;
            var setting = new PublicationSettingViewModel();
            var events = IoCContainer.Instance.ResolveInterface<IEventAggregator>();

            events.GetEvent<ZoomInKeyEnterEvent>().Publish(0);
            // Until the setting page marks the zoom item as shown, a key press leaves the font
            // size index at 1 and shows nothing again.
            Assert.Equal((1, 0), (SettingsUtil.Instance.GetFontSize(), shown));

            setting.SetZoomItemViewState(true);
            events.GetEvent<ZoomInKeyEnterEvent>().Publish(0);
            // Afterwards one press moves the index from 1 to 2 and shows the document once more.
            Assert.Equal((2, 1), (SettingsUtil.Instance.GetFontSize(), shown));
            Assert.Contains("Chapter text", viewModel.ContentHtml);
        }

        /// <summary>
        /// Saves empty attached data as a plain highlight under a new code, adds it to the current
        /// selection and returns the code for later edits, deletes or navigation.
        /// </summary>
        private static string AddFromMenu(ContentPageViewModel viewModel)
        {
            var code = Guid.NewGuid().ToString();
            AnnotationTools.SaveAttachedData(code, new List<Guid>(), null, AnnotationType.Highlight);
            viewModel.ApplyAnnotationChange(ContextMenuStatue.AddAnnotation, new AnnotationJson { ID = code });
            return code;
        }
    }
}
