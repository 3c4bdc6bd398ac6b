using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The content of downloaded titles, read from their unpacked folder "Publications/&lt;bookId&gt;/"
    /// under the app root (toc.json, one HTML file per document, index.json, local.css), and the
    /// signed-in user's recent history.
    /// </summary>
    public class PublicationContentUtil : AppServiceBase<PublicationContentUtil>
    {
        /// <summary>
        /// The most recently read documents, newest first, at most count of them; never null.
        /// Every caller passes false for both flags, and nothing depends on them.
        /// </summary>
        public List<RecentHistoryItem> GetRecentHistory(int count, bool a = false, bool b = false)
        {
            return GlobalAccess.Instance.Connection.Query<RecentHistoryRow>(
                    "SELECT * FROM RecentHistory WHERE Email = ? ORDER BY VisitedTime DESC, RowId DESC LIMIT ?",
                    CurrentEmail, Math.Max(count, 0))
                .Select(r => new RecentHistoryItem
                {
                    BookId = r.BookId,
                    DOCID = r.DocId,
                    BookTitle = r.BookTitle,
                    TOCTitle = r.TOCTitle,
                    VisitedTime = new DateTime(r.VisitedTime, DateTimeKind.Utc)
                })
                .ToList();
        }

        /// <summary>
        /// Records that the document of a TOC entry was opened: it moves to the top of the recent
        /// history and <see cref="PublicationUtil.RecenthistoryChanged"/> is raised. An entry
        /// without a document is not recorded.
        /// </summary>
        public void AddRecentHistory(int bookId, int tocId)
        {
            var entry = FindTocEntry(bookId, tocId);
            if (entry == null || string.IsNullOrEmpty(entry.DocId))
            {
                return;
            }
            var db = GlobalAccess.Instance.Connection;
            db.Execute("DELETE FROM RecentHistory WHERE Email = ? AND BookId = ? AND DocId = ?", CurrentEmail, bookId, entry.DocId);
            db.Insert(new RecentHistoryRow
            {
                Email = CurrentEmail,
                BookId = bookId,
                DocId = entry.DocId,
                BookTitle = GetBookTitle(bookId),
                TOCTitle = entry.Title,
                VisitedTime = DateTime.UtcNow.Ticks
            });
            PublicationUtil.Instance.RaiseRecenthistoryChanged();
        }

        /// <summary>
        /// The TOC id of a document of a title; 0 when the title's TOC has no such document.
        /// </summary>
        public int GetTOCIDByDocId(int bookId, string docId)
        {
            var entry = (ReadToc(bookId) ?? new List<BreadcrumbNav>()).FirstOrDefault(e => e.DocId == docId);
            return entry == null ? 0 : entry.TocId;
        }

        /// <summary>
        /// The absolute path of the local stylesheet of a title, or empty when it has none.
        /// </summary>
        public string GetLocalCssFilename(int bookId)
        {
            var path = GetPublicationFile(bookId, "local.css");
            return File.Exists(path) ? path : string.Empty;
        }

        /// <summary>
        /// The TOC of a title in file order, each entry with its level and whether it has
        /// children, all collapsed; empty when the title is not unpacked.
        /// </summary>
        public List<BreadcrumbNav> GetTableOfContents(int bookId)
        {
            var toc = ReadToc(bookId) ?? new List<BreadcrumbNav>();
            var byId = toc.GroupBy(e => e.TocId).ToDictionary(g => g.Key, g => g.First());
            foreach (var entry in toc)
            {
                BreadcrumbNav parent;
                var parentId = entry.ParentId;
                // The count bound stops a parent cycle in a broken file.
                while (entry.Level < toc.Count && byId.TryGetValue(parentId, out parent))
                {
                    entry.Level++;
                    parentId = parent.ParentId;
                }
                entry.HasChildren = toc.Any(c => c.ParentId == entry.TocId);
            }
            return toc;
        }

        /// <summary>
        /// The HTML of the document of a TOC entry; empty when the entry has no document on this
        /// device.
        /// </summary>
        public string GetDocumentHtml(int bookId, int tocId)
        {
            var entry = FindTocEntry(bookId, tocId);
            if (entry == null || string.IsNullOrEmpty(entry.FileName))
            {
                return string.Empty;
            }
            var path = GetPublicationFile(bookId, entry.FileName);
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        /// <summary>
        /// The entries of a title's index in file order, each with the TOC id of its file; empty
        /// when the title has no index.
        /// </summary>
        public List<IndexEntry> GetIndexEntries(int bookId)
        {
            var entries = ReadJsonList<IndexEntry>(bookId, "index.json") ?? new List<IndexEntry>();
            var toc = ReadToc(bookId) ?? new List<BreadcrumbNav>();
            foreach (var entry in entries)
            {
                var target = toc.FirstOrDefault(e => !string.IsNullOrEmpty(e.FileName) && e.FileName == entry.FileName);
                entry.TocId = target == null ? 0 : target.TocId;
            }
            return entries;
        }

        /// <summary>The email of the signed-in user; empty when signed out.</summary>
        internal static string CurrentEmail
        {
            get { return GlobalAccess.Instance.CurrentUserInfo?.Email ?? string.Empty; }
        }

        /// <summary>The absolute path of a file in a title's unpacked folder.</summary>
        internal static string GetPublicationFile(int bookId, string fileName)
        {
            return Path.Combine(GlobalAccess.DirectoryService.GetAppRootPath(), PublicationUtil.PackageFolder,
                bookId.ToString(CultureInfo.InvariantCulture), fileName);
        }

        /// <summary>A JSON array file of a title's folder; null when the file is missing.</summary>
        internal static List<T> ReadJsonList<T>(int bookId, string fileName)
        {
            var path = GetPublicationFile(bookId, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(path)) ?? new List<T>();
        }

        /// <summary>The entries of a title's toc.json; null when it is not unpacked.</summary>
        internal static List<BreadcrumbNav> ReadToc(int bookId)
        {
            return ReadJsonList<BreadcrumbNav>(bookId, "toc.json");
        }

        /// <summary>The TOC entry with the given id; null when none.</summary>
        internal static BreadcrumbNav FindTocEntry(int bookId, int tocId)
        {
            return (ReadToc(bookId) ?? new List<BreadcrumbNav>()).FirstOrDefault(e => e.TocId == tocId);
        }

        /// <summary>The stored name of a title; null when it is not stored.</summary>
        internal static string GetBookTitle(int bookId)
        {
            return GlobalAccess.Instance.Connection.ExecuteScalar<string>(
                "SELECT Name FROM DLBook WHERE BookId = ? AND Name IS NOT NULL LIMIT 1", bookId);
        }
    }
}
