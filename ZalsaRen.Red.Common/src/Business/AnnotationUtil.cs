using System;
using System.Collections.Generic;
using System.Linq;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The annotations of the signed-in user, kept in the Annotation table.
    /// </summary>
    public class AnnotationUtil : AppServiceBase<AnnotationUtil>
    {
        /// <summary>
        /// Deletes an annotation of a title.
        /// </summary>
        public void DeleteAnnotation(Guid annotationCode, int bookId)
        {
            GlobalAccess.Instance.Connection.Execute("DELETE FROM Annotation WHERE AnnotationCode = ? AND BookId = ?",
                annotationCode.ToString(), bookId);
        }

        /// <summary>
        /// The annotations matching the filters, newest first, across all titles when bookId is
        /// -1; never null. Type All takes every annotation, Orphan the orphaned ones, Highlight and
        /// Note those of that kind. A tagged annotation is kept when one of its tags is in tagIds,
        /// an untagged one when includeUntagged is true. A non-blank keyword must occur in the
        /// highlight or note text, ignoring case.
        /// </summary>
        public List<Annotation> GetAnnotations(AnnotationType type, List<Guid> tagIds, bool includeUntagged, string keywords, int bookId)
        {
            var keyword = (keywords ?? string.Empty).Trim();
            return Load(bookId).Where(a =>
                (type == AnnotationType.All
                    || (type == AnnotationType.Orphan ? a.Status == AnnotationStatusEnum.Orphan : a.Type == type))
                && (a.CategoryTagIDs.Count == 0 ? includeUntagged : tagIds != null && a.CategoryTagIDs.Any(tagIds.Contains))
                && (keyword.Length == 0 || Contains(a.HighlightText, keyword) || Contains(a.NoteText, keyword)))
                .ToList();
        }

        /// <summary>
        /// Every annotation of one title, newest first, orphans included.
        /// </summary>
        public List<Annotation> GetAnnotationsOfTitle(int bookId)
        {
            return Load(bookId);
        }

        /// <summary>
        /// The number of stored annotations across all titles.
        /// </summary>
        public int GetAnnotationCount()
        {
            return GlobalAccess.Instance.Connection.ExecuteScalar<int>("SELECT COUNT(*) FROM Annotation WHERE Email = ?",
                PublicationContentUtil.CurrentEmail);
        }

        /// <summary>
        /// Stores a new annotation of the title in annotation.BookId and returns it, with a new
        /// code when it has none, its book, guide card and TOC titles, tags, Normal status and the
        /// current UTC time. Type should be Highlight or Note; positions come from the reader.
        /// </summary>
        public Annotation AddAnnotation(Annotation annotation)
        {
            if (annotation.AnnotationCode == Guid.Empty)
            {
                annotation.AnnotationCode = Guid.NewGuid();
            }
            annotation.Status = AnnotationStatusEnum.Normal;
            annotation.BookTitle = PublicationContentUtil.GetBookTitle(annotation.BookId);
            Stamp(annotation);
            GlobalAccess.Instance.Connection.InsertOrReplace(ToRow(annotation));
            return annotation;
        }

        /// <summary>
        /// Saves an annotation's type, texts, tags, TOC entry and positions and stamps it with the
        /// current UTC time; true on success, false when no such annotation is stored.
        /// </summary>
        public bool UpdateAnnotation(Annotation annotation)
        {
            var stored = GlobalAccess.Instance.Connection.Find<AnnotationRow>(annotation.AnnotationCode.ToString());
            if (stored == null || stored.Email != PublicationContentUtil.CurrentEmail)
            {
                return false;
            }
            annotation.Status = (AnnotationStatusEnum)stored.Status;
            annotation.BookTitle = stored.BookTitle;
            Stamp(annotation);
            GlobalAccess.Instance.Connection.Update(ToRow(annotation));
            return true;
        }

        /// <summary>
        /// Checks every annotation of a title against its unpacked toc.json, after a download or
        /// update: one whose document is gone becomes Orphan, the others take the current TOC id
        /// and titles of their document; an orphan stays one. Does nothing when the title is not
        /// unpacked.
        /// </summary>
        public void MarkOrphans(int bookId)
        {
            var toc = PublicationContentUtil.ReadToc(bookId);
            if (toc == null)
            {
                return;
            }
            var byDoc = toc.Where(e => !string.IsNullOrEmpty(e.DocId)).GroupBy(e => e.DocId).ToDictionary(g => g.Key, g => g.First());
            var bookTitle = PublicationContentUtil.GetBookTitle(bookId);
            var db = GlobalAccess.Instance.Connection;
            GlobalAccess.Instance.RunInTransaction(() =>
            {
                foreach (var row in db.Query<AnnotationRow>("SELECT * FROM Annotation WHERE BookId = ? AND Status <> ?",
                    bookId, (int)AnnotationStatusEnum.Orphan))
                {
                    // Both ends' documents must remain; an annotation without doc ids is checked by its TOC id.
                    var docIds = new[] { row.StartDocId, row.EndDocId }.Where(d => !string.IsNullOrEmpty(d)).ToList();
                    var entry = docIds.Count == 0 ? toc.FirstOrDefault(e => e.TocId == row.TocId)
                        : docIds.All(byDoc.ContainsKey) ? byDoc[docIds[0]] : null;
                    if (entry != null)
                    {
                        row.TocId = entry.TocId;
                        row.TOCTitle = entry.Title;
                        row.GuideCardName = entry.GuideCard;
                        row.BookTitle = bookTitle ?? row.BookTitle;
                    }
                    else
                    {
                        row.Status = (int)AnnotationStatusEnum.Orphan;
                    }
                    db.Update(row);
                }
            });
        }

        internal static List<Guid> ParseTagIds(string ids)
        {
            return (ids ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList();
        }

        internal static string JoinTagIds(IEnumerable<Guid> ids)
        {
            return string.Join(",", (ids ?? Enumerable.Empty<Guid>()).Select(i => i.ToString()));
        }

        private static bool Contains(string text, string keyword)
        {
            return text != null && text.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Sets the TOC titles from the title's TOC when the annotation is not orphaned and its
        /// entry is there, the tags from their ids, and the time.
        /// </summary>
        private static void Stamp(Annotation annotation)
        {
            var entry = annotation.Status == AnnotationStatusEnum.Orphan ? null
                : PublicationContentUtil.FindTocEntry(annotation.BookId, annotation.TocId);
            if (entry != null)
            {
                annotation.TOCTitle = entry.Title;
                annotation.GuideCardName = entry.GuideCard;
            }
            annotation.CategoryTagIDs = annotation.CategoryTagIDs ?? new List<Guid>();
            var tags = AnnCategoryTagUtil.Instance.GetTags();
            annotation.CategoryTags = tags.Where(t => annotation.CategoryTagIDs.Contains(t.TagId)).ToList();
            annotation.UpdatedTime = DateTime.UtcNow;
        }

        /// <summary>The current user's annotations of a title, or of all titles for -1, newest first.</summary>
        private static List<Annotation> Load(int bookId)
        {
            var tags = AnnCategoryTagUtil.Instance.GetTags();
            return GlobalAccess.Instance.Connection.Query<AnnotationRow>(
                    "SELECT * FROM Annotation WHERE Email = ? AND (? = -1 OR BookId = ?) ORDER BY UpdatedTime DESC",
                    PublicationContentUtil.CurrentEmail, bookId, bookId)
                .Select(r =>
                {
                    var ids = ParseTagIds(r.CategoryTagIDs);
                    return new Annotation
                    {
                        AnnotationCode = Guid.Parse(r.AnnotationCode),
                        BookId = r.BookId,
                        TocId = r.TocId,
                        Type = (AnnotationType)r.Type,
                        Status = (AnnotationStatusEnum)r.Status,
                        UpdatedTime = new DateTime(r.UpdatedTime, DateTimeKind.Utc),
                        HighlightText = r.HighlightText,
                        NoteText = r.NoteText,
                        CategoryTagIDs = ids,
                        CategoryTags = tags.Where(t => ids.Contains(t.TagId)).ToList(),
                        BookTitle = r.BookTitle,
                        GuideCardName = r.GuideCardName,
                        TOCTitle = r.TOCTitle,
                        StartDocId = r.StartDocId,
                        StartXpath = r.StartXpath,
                        StartOffset = r.StartOffset,
                        EndDocId = r.EndDocId,
                        EndXpath = r.EndXpath,
                        EndOffset = r.EndOffset
                    };
                })
                .ToList();
        }

        private static AnnotationRow ToRow(Annotation a)
        {
            return new AnnotationRow
            {
                AnnotationCode = a.AnnotationCode.ToString(),
                Email = PublicationContentUtil.CurrentEmail,
                BookId = a.BookId,
                TocId = a.TocId,
                Type = (int)a.Type,
                Status = (int)a.Status,
                HighlightText = a.HighlightText,
                NoteText = a.NoteText,
                CategoryTagIDs = JoinTagIds(a.CategoryTagIDs),
                BookTitle = a.BookTitle,
                GuideCardName = a.GuideCardName,
                TOCTitle = a.TOCTitle,
                StartDocId = a.StartDocId,
                StartXpath = a.StartXpath,
                StartOffset = a.StartOffset,
                EndDocId = a.EndDocId,
                EndXpath = a.EndXpath,
                EndOffset = a.EndOffset,
                UpdatedTime = a.UpdatedTime.Ticks
            };
        }
    }
}
