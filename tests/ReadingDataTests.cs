/*
 * Tests the reading side of the business layer against a fresh test database: annotation
 * filtering, orphan marking after a title update, tag ordering across a reopen, recent-history
 * order and cap, and content read from an unpacked title folder. Each test starts with
 * TestDatabase.Create, and WriteTitle then lays out the files under the database root's
 * Publications folder that the content and annotation utilities read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Tests
{
    public class ReadingDataTests
    {
        /// <summary>Writes an unpacked title: toc.json with one document per (tocId, parentId, docId), plus extra files.</summary>
        private static void WriteTitle(TestDatabase dir, int bookId, (int toc, int parent, string doc)[] entries, params (string name, string text)[] files)
        {
            var folder = Path.Combine(dir.Root, "Publications", bookId.ToString());
            Directory.CreateDirectory(folder);
            // Each entry becomes one toc.json object whose title is "T" plus the tocId and whose
            // fileName is the docId plus ".html", so (2, 1, "d2") yields tocId 2, parentId 1,
            // title "T2" and d2.html.
            var toc = entries.Select(e => $"{{\"tocId\":{e.toc},\"parentId\":{e.parent},\"title\":\"T{e.toc}\",\"guideCard\":\"G\",\"docId\":\"{e.doc}\",\"fileName\":\"{e.doc}.html\"}}");
            File.WriteAllText(Path.Combine(folder, "toc.json"), "[" + string.Join(",", toc) + "]");
            foreach (var (name, text) in files)
            {
                File.WriteAllText(Path.Combine(folder, name), text);
            }
        }

        /// <summary>
        /// Only notes get a NoteText ("note " plus the text), which is what lets the keyword " NOTE
        /// " match beta alone further down.
        /// </summary>
        private static Annotation Add(int bookId, int tocId, string doc, AnnotationType type, string text, params Guid[] tags)
        {
            return AnnotationUtil.Instance.AddAnnotation(new Annotation
            {
                BookId = bookId, TocId = tocId, Type = type, HighlightText = text, StartDocId = doc, EndDocId = doc,
                NoteText = type == AnnotationType.Note ? "note " + text : null, CategoryTagIDs = tags.ToList()
            });
        }

        /// <summary>
        /// Sorting the highlight texts makes the assertions independent of the order GetAnnotations
        /// returns.
        /// </summary>
        private static List<string> Texts(AnnotationType type, List<Guid> tags, bool untagged, string keywords, int bookId)
        {
            return AnnotationUtil.Instance.GetAnnotations(type, tags, untagged, keywords, bookId).Select(a => a.HighlightText).OrderBy(t => t).ToList();
        }

        [Fact]
        public void AnnotationsFilterByTypeTagUntaggedKeywordAndTitle()
        {
            TestDatabase.Create();
            var red = AnnCategoryTagUtil.Instance.AddAndReturnTag("Red", "#e6194b");
            var blue = AnnCategoryTagUtil.Instance.AddAndReturnTag("Blue", "#4363d8");
            Add(1, 1, "d1", AnnotationType.Highlight, "alpha", red.TagId);
            Add(1, 1, "d1", AnnotationType.Note, "beta", blue.TagId);
            Add(2, 1, "d1", AnnotationType.Highlight, "gamma");
            var all = new List<Guid> { red.TagId, blue.TagId };

            // Passing every tag together with untagged true returns all three; gamma carries no
            // tag and shows up only because untagged is true.
            Assert.Equal(new[] { "alpha", "beta", "gamma" }, Texts(AnnotationType.All, all, true, null, -1));
            Assert.Equal(new[] { "beta" }, Texts(AnnotationType.Note, all, true, "", -1));
            Assert.Equal(new[] { "alpha", "gamma" }, Texts(AnnotationType.Highlight, all, true, null, -1));
            // With only red plus untagged, alpha matches by tag and gamma as untagged, while
            // beta's blue tag is not asked for.
            Assert.Equal(new[] { "alpha", "gamma" }, Texts(AnnotationType.All, new List<Guid> { red.TagId }, true, null, -1));
            // With untagged false, gamma drops out and only tagged annotations remain.
            Assert.Equal(new[] { "alpha", "beta" }, Texts(AnnotationType.All, all, false, null, -1));
            // The keyword is expected to be trimmed and matched without regard to case, and to
            // search the note text as well as the highlight.
            Assert.Equal(new[] { "beta" }, Texts(AnnotationType.All, all, true, " NOTE ", -1));
            // A bookId of 2 limits results to that title, while -1 returns annotations from every
            // title.
            Assert.Equal(new[] { "gamma" }, Texts(AnnotationType.All, all, true, null, 2));
            Assert.Empty(Texts(AnnotationType.Orphan, all, true, null, -1));
            Assert.Equal(3, AnnotationUtil.Instance.GetAnnotationCount());

            // A deleted tag leaves its annotations untagged.
            AnnCategoryTagUtil.Instance.DeleteTag(blue.TagId);
            // Beta lost its only tag, so with untagged false it no longer matches.
            Assert.Equal(new[] { "alpha" }, Texts(AnnotationType.All, all, false, null, -1));
        }

        [Fact]
        public void UpdateThatRemovesADocumentOrphansItsAnnotations()
        {
            var dir = TestDatabase.Create();
            // d2 is a child of d1, giving the two documents tocIds 1 and 2.
            WriteTitle(dir, 5, new[] { (1, 0, "d1"), (2, 1, "d2") });
            var kept = Add(5, 2, "d2", AnnotationType.Highlight, "kept");
            Add(5, 1, "d1", AnnotationType.Note, "lost");
            // TOCTitle is expected to be filled from toc.json when the annotation is added, hence
            // "T2" for tocId 2.
            Assert.Equal("T2", kept.TOCTitle);

            // The update drops d1 and renumbers d2.
            WriteTitle(dir, 5, new[] { (7, 0, "d2") });
            // After the rewrite, d1 is no longer in toc.json, and d2 now sits under tocId 7.
            AnnotationUtil.Instance.MarkOrphans(5);

            // The orphan filter finds "lost" even with an empty tag list, because untagged is true
            // and the annotation has no tags.
            var orphans = AnnotationUtil.Instance.GetAnnotations(AnnotationType.Orphan, new List<Guid>(), true, null, 5);
            Assert.Equal("lost", Assert.Single(orphans).HighlightText);
            var normal = AnnotationUtil.Instance.GetAnnotationsOfTitle(5).Single(a => a.Status == AnnotationStatusEnum.Normal);
            // The surviving annotation is expected to take its document's new tocId and title, 7
            // and "T7".
            Assert.Equal((7, "T7"), (normal.TocId, normal.TOCTitle));
        }

        [Fact]
        public void TagOrderSurvivesARestartAndDeleteIsIdempotent()
        {
            var dir = TestDatabase.Create();
            var tags = new[] { "a", "b", "c" }.Select(t => AnnCategoryTagUtil.Instance.AddAndReturnTag(t, "#363636")).ToList();
            // The sort sets the order to c, a, b; deleting a twice must not throw.
            AnnCategoryTagUtil.Instance.Sort(new List<AnnotationTag> { tags[2], tags[0], tags[1] });
            AnnCategoryTagUtil.Instance.DeleteTag(tags[0].TagId);
            AnnCategoryTagUtil.Instance.DeleteTag(tags[0].TagId);

            // Reopening checks that the order and the deletion were persisted, not just kept in
            // memory.
            dir.Reopen();

            Assert.Equal(new[] { "c", "b" }, AnnCategoryTagUtil.Instance.GetTags().Select(t => t.Title));
            Assert.Equal("x", AnnCategoryTagUtil.Instance.AddAndReturnTag("x", "#4c009a").Title);
            // A newly added tag is expected to go to the end of the sorted list.
            Assert.Equal("x", AnnCategoryTagUtil.Instance.GetTags().Last().Title);
        }

        [Fact]
        public void HistoryIsNewestFirstWithoutRepeatsAndCapped()
        {
            var dir = TestDatabase.Create();
            WriteTitle(dir, 3, new[] { (1, 0, "d1"), (2, 0, "d2"), (3, 0, "d3") });
            var raised = 0;
            Action handler = () => raised++;
            PublicationUtil.Instance.RecenthistoryChanged += handler;
            try
            {
                // Visiting 1, 2, 3 and then 1 again should move d1 to the front rather than add a
                // second entry, leaving d1, d3, d2.
                foreach (var toc in new[] { 1, 2, 3, 1 })
                {
                    PublicationContentUtil.Instance.AddRecentHistory(3, toc);
                }
            }
            finally
            {
                PublicationUtil.Instance.RecenthistoryChanged -= handler;
            }

            // The change event fires on every AddRecentHistory call, including the one for the
            // repeated visit.
            Assert.Equal(4, raised);
            // A limit of 2 keeps the two newest entries, d1 then d3.
            Assert.Equal(new[] { "d1", "d3" }, PublicationContentUtil.Instance.GetRecentHistory(2).Select(h => h.DOCID));
            // Only three entries exist because the repeated visit to tocId 1 was collapsed.
            Assert.Equal(3, PublicationContentUtil.Instance.GetRecentHistory(10, false, false).Count);
        }

        [Fact]
        public void ContentIsReadFromTheUnpackedTitle()
        {
            var dir = TestDatabase.Create();
            WriteTitle(dir, 4, new[] { (1, 0, "d1"), (2, 1, "d2"), (3, 2, "d3") },
                ("d2.html", "<p>two</p>"),
                ("index.json", "[{\"index\":\"T\",\"title\":\"Two\",\"fileName\":\"d2.html\",\"isHeader\":false}]"),
                ("dictionary.json", "[{\"term\":\"Hearsay\",\"definition\":\"Out of court.\"}]"));

            var content = PublicationContentUtil.Instance;
            // A docId that is not in toc.json yields 0 rather than an exception.
            Assert.Equal(2, content.GetTOCIDByDocId(4, "d2"));
            Assert.Equal(0, content.GetTOCIDByDocId(4, "gone"));
            // Levels follow the parent chain: tocId 1 has parent 0 (level 0), 2 hangs under 1
            // (level 1) and 3 under 2 (level 2).
            Assert.Equal(new[] { 0, 1, 2 }, content.GetTableOfContents(4).Select(e => e.Level));
            // The HTML is read from the entry's fileName, d2.html.
            Assert.Equal("<p>two</p>", content.GetDocumentHtml(4, 2));
            // The index entry names d2.html, which resolves to tocId 2 through toc.json.
            Assert.Equal(2, Assert.Single(content.GetIndexEntries(4)).TocId);
            // No CSS file was written, so the result is an empty string.
            Assert.Equal("", content.GetLocalCssFilename(4));
            // The term lookup is expected to trim the input and ignore case, so " hearsay" finds
            // "Hearsay".
            Assert.Equal("Out of court.", DictionaryUtil.GetDefinition(4, " hearsay"));
            Assert.Null(DictionaryUtil.GetDefinition(4, "other"));
            // Book 9 has no folder, so its dictionary counts as not downloaded.
            Assert.False(DictionaryUtil.IsDictionaryDownloaded(9));
        }
    }
}
