using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Interface;
using ZalsaRen.Red.Common.Services;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The titles of the account: lists, groups, order, download and delete. Titles are kept per account (email and
    /// country) in DLBook, one row per title and group; the service's group memberships in GroupMapping and the group
    /// covers in GroupCovers. A title's package is unpacked to "Publications/&lt;bookId&gt;/" under the app root.
    /// </summary>
    public class PublicationUtil : AppServiceBase<PublicationUtil>
    {
        /// <summary>The folder under the app root that holds the titles' packages and unpacked folders.</summary>
        internal const string PackageFolder = "Publications";

        /// <summary>
        /// Raised when the recent history changes.
        /// </summary>
        public event Action RecenthistoryChanged;

        private static string Email => GlobalAccess.Instance.CurrentUserInfo?.Email ?? string.Empty;

        private static string ServiceCode => GlobalAccess.Instance.CurrentUserInfo?.Country?.CountryCode ?? string.Empty;

        private static SQLite.SQLiteConnection Db => GlobalAccess.Instance.Connection;

        internal void RaiseRecenthistoryChanged() => RecenthistoryChanged?.Invoke();

        /// <summary>
        /// Deletes a title from this device: its unpacked files go, and the title stays in the Deleted state, left out
        /// of the lists, until the service stops listing it.
        /// </summary>
        public void DeletePublicationByUser(int bookId)
        {
            RemovePackage(bookId);
            // In a transaction, so a list refresh storing the rows it read before cannot undo it.
            GlobalAccess.Instance.RunInTransaction(() => Db.Execute("UPDATE DLBook SET Status = ?, LocalVersion = 0, UpdateCount = 0, LocalSize = 0, InstalledDate = NULL " +
                "WHERE Email = ? AND ServiceCode = ? AND BookId = ?", (int)PublicationStatusEnum.Deleted, Email, ServiceCode, bookId));
            RaiseRecenthistoryChanged();
        }

        /// <summary>
        /// The stored titles not deleted from this device, in the saved order of the current group mode; a title in
        /// several groups appears once per group.
        /// </summary>
        public List<Publication> GetPublicationOffline()
        {
            return Books().Where(b => b.Status != (int)PublicationStatusEnum.Deleted).Select(ToPublication).ToList();
        }

        /// <summary>
        /// Groups the given titles in their order: consecutive titles of one group make one entry, and each ungrouped
        /// title is an entry of its own with GroupID 0.
        /// </summary>
        public List<PublicationGroup> BuildPublicationGroup(List<Publication> books)
        {
            var covers = new Dictionary<int, GroupCoverRecord>();
            foreach (var cover in Db.Query<GroupCoverRecord>("SELECT * FROM GroupCovers WHERE ServiceCode = ? ORDER BY RowId", ServiceCode))
            {
                covers[cover.GroupId] = cover;
            }
            var types = new Dictionary<int, GroupType>();
            foreach (var row in Db.Query<BookRecord>("SELECT * FROM DLBook WHERE Email = ? AND ServiceCode = ? AND GroupID <> 0", Email, ServiceCode))
            {
                types[row.GroupID.Value] = (GroupType)(row.GroupType ?? 0);
            }

            var groups = new List<PublicationGroup>();
            foreach (var book in books)
            {
                int groupId = book.Group.GroupID;
                PublicationGroup entry = groups.LastOrDefault();
                if (groupId == 0 || entry == null || entry.GroupID != groupId)
                {
                    entry = new PublicationGroup { GroupID = groupId };
                    if (groupId != 0)
                    {
                        GroupCoverRecord cover;
                        covers.TryGetValue(groupId, out cover);
                        entry.GroupType = types.ContainsKey(groupId) ? types[groupId] : GroupType.Subscription;
                        entry.GroupCover = new GroupCoverResponse
                        {
                            GroupName = cover?.GroupName ?? book.Group.GroupName,
                            ImageBase64String = cover?.ImageBase64String,
                            ColorPrimary = cover?.PrimaryColor,
                            ColorSecondary = cover?.SecondaryColor,
                            FontColor = cover?.FontColor
                        };
                    }
                    groups.Add(entry);
                }
                entry.SortedPublications.Add(book);
            }
            return groups;
        }

        /// <summary>
        /// The stored groups in the saved order of the current group mode; each ungrouped title is its own entry with
        /// GroupID 0. Titles deleted from this device are included in the Deleted state.
        /// </summary>
        public List<PublicationGroup> GetPublicationGroupOffline()
        {
            return BuildPublicationGroup(Books().Select(ToPublication).ToList());
        }

        /// <summary>
        /// Refreshes the titles and groups from the service, stores them, and returns the stored groups in the saved
        /// order: Success; Expired when the service refuses the session; Failed when it cannot be reached or fails.
        /// </summary>
        public async Task<OnlinePublicationGroupResult> GetPublicationGroupOnline()
        {
            var result = new OnlinePublicationGroupResult { RequestStatus = RequestStatusEnum.Failed, PublicationViewModels = new List<PublicationGroup>() };
            if (GlobalAccess.Instance.CurrentUserInfo == null)
            {
                return result;
            }
            PublicationListResponse list;
            try
            {
                list = await ServiceClient.Instance.PostAsync<PublicationListResponse>(ServiceCode, "publications", new object()).ConfigureAwait(false);
            }
            catch (ServiceException e)
            {
                result.RequestStatus = e.Code == 401 ? RequestStatusEnum.Expired : RequestStatusEnum.Failed;
                return result;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is JsonException)
            {
                return result;
            }
            GlobalAccess.Instance.RunInTransaction(() => Store(list));
            result.RequestStatus = RequestStatusEnum.Success;
            result.PublicationViewModels = GetPublicationGroupOffline();
            return result;
        }

        /// <summary>
        /// Saves the flat display order. A title listed twice (once per group) takes the two positions in the order of
        /// its groups. When group mode is on, the order of groups is saved too: a group takes the place of its first
        /// title in the list, and its titles keep their order in the list.
        /// </summary>
        public void OrganiseDlsOrder(List<int> bookIds)
        {
            var rows = Books(true).ToLookup(b => b.BookId);
            var used = new Dictionary<int, int>();
            var groups = new List<PublicationGroupInput>();
            GlobalAccess.Instance.RunInTransaction(() =>
            {
                for (int i = 0; i < bookIds.Count; i++)
                {
                    int seen;
                    used.TryGetValue(bookIds[i], out seen);
                    BookRecord row = rows[bookIds[i]].Skip(seen).FirstOrDefault();
                    used[bookIds[i]] = seen + 1;
                    if (row != null)
                    {
                        Db.Execute("UPDATE DLBook SET SortOrder = ? WHERE RowId = ?", i, row.RowId);
                        int groupId = row.GroupID ?? 0;
                        PublicationGroupInput entry = groupId == 0 ? null : groups.Find(g => g.GroupID == groupId);
                        if (entry == null)
                        {
                            entry = new PublicationGroupInput(new List<int>(), groupId);
                            groups.Add(entry);
                        }
                        entry.SortedBookIDs.Add(row.BookId);
                    }
                }
                if (SettingsUtil.Instance.GetGroupMode())
                {
                    ReorderPublicationGroup(groups);
                }
            });
        }

        /// <summary>
        /// Saves the order of the titles inside one group.
        /// </summary>
        public void ReorderInternalPublicationOfGroup(List<int> bookIds, int groupId)
        {
            GlobalAccess.Instance.RunInTransaction(() =>
            {
                for (int i = 0; i < bookIds.Count; i++)
                {
                    Db.Execute("UPDATE DLBook SET GroupInnerOrder = ? WHERE Email = ? AND ServiceCode = ? AND GroupID = ? AND BookId = ?",
                        i, Email, ServiceCode, groupId, bookIds[i]);
                }
            });
        }

        /// <summary>
        /// Saves the order of groups and ungrouped titles used when group mode is on, and the order inside each group.
        /// A group's titles left out of the order move with their group.
        /// </summary>
        public void ReorderPublicationGroup(List<PublicationGroupInput> order)
        {
            GlobalAccess.Instance.RunInTransaction(() =>
            {
                for (int i = 0; i < order.Count; i++)
                {
                    if (order[i].GroupID != 0)
                    {
                        Db.Execute("UPDATE DLBook SET GroupOrder = ? WHERE Email = ? AND ServiceCode = ? AND GroupID = ?",
                            i, Email, ServiceCode, order[i].GroupID);
                    }
                    for (int j = 0; j < order[i].SortedBookIDs.Count; j++)
                    {
                        Db.Execute("UPDATE DLBook SET GroupOrder = ?, GroupInnerOrder = ? WHERE Email = ? AND ServiceCode = ? AND GroupID = ? AND BookId = ?",
                            i, j, Email, ServiceCode, order[i].GroupID, order[i].SortedBookIDs[j]);
                    }
                }
            });
        }

        /// <summary>
        /// Downloads a title's package and installs it, reporting (percent, bytes received): the download fills 0 to 90
        /// percent, installing the rest. Returns Succeed with the updated title; Canceled when the token is cancelled;
        /// OverLimit when checkLimitation is set and the package is larger than INetwork's limit for this connection;
        /// Network_Failed when the service cannot be reached; Failed when it refuses the package or installing fails.
        /// </summary>
        public async Task<DownloadResult> DownloadPublicationByBookId(int bookId, CancellationToken token, Action<int, long> progress, bool checkLimitation)
        {
            var result = new DownloadResult { DownloadStatus = DownLoadEnum.Failed };
            BookRecord book = Books().FirstOrDefault(b => b.BookId == bookId);
            if (book == null)
            {
                return result;
            }
            IDirectory directory = GlobalAccess.DirectoryService;
            string zip = Path.Combine(PackageFolder, bookId + ".zip");
            string target = Path.Combine(PackageFolder, bookId.ToString());
            string staging = target + ".new";
            long received = 0;
            bool downloaded = false;
            try
            {
                directory.CreateDirectory(PackageFolder);
                using (HttpResponseMessage response = await ServiceClient.Instance.GetAsync(ServiceCode, "api/publications/" + bookId + "/package").ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return result;
                    }
                    long total = response.Content.Headers.ContentLength ?? book.Size;
                    INetwork network = IoCContainer.Instance.ResolveInterface<INetwork>();
                    if (checkLimitation && network != null && total > network.GetFlowLimitation())
                    {
                        result.DownloadStatus = DownLoadEnum.OverLimit;
                        return result;
                    }
                    using (Stream source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                    using (Stream file = await directory.OpenFile(zip).ConfigureAwait(false))
                    {
                        var buffer = new byte[81920];
                        int read;
                        token.ThrowIfCancellationRequested();
                        while ((read = await source.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
                        {
                            await file.WriteAsync(buffer, 0, read, token).ConfigureAwait(false);
                            received += read;
                            progress?.Invoke(total > 0 ? (int)(Math.Min(received, total) * 90 / total) : 0, received);
                            token.ThrowIfCancellationRequested();
                        }
                    }
                }

                downloaded = true;
                progress?.Invoke(90, received);
                if (directory.DirectoryExists(staging))
                {
                    directory.DeleteDirectory(staging);
                }
                directory.CreateDirectory(staging);
                IoCContainer.Instance.ResolveInterface<IPackageFile>().DepressFile(zip, staging, token);
                // The installed copy is replaced only once the new one is complete.
                if (directory.DirectoryExists(target))
                {
                    directory.DeleteDirectory(target);
                }
                string root = directory.GetAppRootPath();
                Directory.Move(Path.Combine(root, staging), Path.Combine(root, target));
                long size = directory.GetFiles(target).Sum(f => new FileInfo(f).Length);
                GlobalAccess.Instance.RunInTransaction(() => Db.Execute("UPDATE DLBook SET LocalVersion = CurrentVersion, Status = ?, UpdateCount = 0, InstalledDate = ?, LocalSize = ? " +
                    "WHERE Email = ? AND ServiceCode = ? AND BookId = ?",
                    (int)PublicationStatusEnum.NoUpdateAvailable, DateTime.Now, size, Email, ServiceCode, bookId));
                AnnotationUtil.Instance.MarkOrphans(bookId);
                progress?.Invoke(100, received);
                result.DownloadStatus = DownLoadEnum.Succeed;
                result.Publication = ToPublication(Books().First(b => b.BookId == bookId));
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                result.DownloadStatus = DownLoadEnum.Canceled;
            }
            catch (Exception e) when (!downloaded && (e is HttpRequestException || e is TaskCanceledException || e is IOException))
            {
                result.DownloadStatus = DownLoadEnum.Network_Failed;
            }
            catch (Exception e) when (downloaded && (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException))
            {
                result.DownloadStatus = DownLoadEnum.Failed;
            }
            finally
            {
                if (directory.FileExists(zip))
                {
                    directory.DeleteFile(zip);
                }
                if (directory.DirectoryExists(staging))
                {
                    directory.DeleteDirectory(staging);
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes every title of a group from this device.
        /// </summary>
        public void DeletePublicationGroup(int groupId)
        {
            var bookIds = Books().Where(b => b.GroupID == groupId).Select(b => b.BookId).Distinct().ToList();
            foreach (int bookId in bookIds)
            {
                DeletePublicationByUser(bookId);
            }
        }

        /// <summary>
        /// Whether the service lists two titles in one group for an account; email null means the signed-in user.
        /// </summary>
        public bool IsInSameGroup(int bookId, int otherBookId, string email)
        {
            return Db.ExecuteScalar<int>("SELECT COUNT(*) FROM GroupMapping a JOIN GroupMapping b ON a.GroupID = b.GroupID " +
                "AND a.Email = b.Email AND a.ServiceCode = b.ServiceCode WHERE a.BookID = ? AND b.BookID = ? AND a.Email = ? " +
                "AND a.ServiceCode = ? AND a.GroupID <> 0", bookId, otherBookId, email ?? Email, ServiceCode) > 0;
        }

        /// <summary>
        /// The account's rows in the saved order of group mode when it is on, else of the flat list.
        /// </summary>
        private static List<BookRecord> Books(bool? groupMode = null)
        {
            string order = (groupMode ?? SettingsUtil.Instance.GetGroupMode())
                ? "GroupOrder, GroupInnerOrder, SortOrder" : "SortOrder, GroupOrder, GroupInnerOrder";
            return Db.Query<BookRecord>("SELECT * FROM DLBook WHERE Email = ? AND ServiceCode = ? ORDER BY " + order + ", RowId",
                Email, ServiceCode);
        }

        /// <summary>
        /// Brings the stored titles, memberships and covers in line with the service's list. Titles new here go after
        /// the ones already ordered, a title's local state (version installed, deleted) is kept, and titles the
        /// service no longer lists are removed with their files.
        /// </summary>
        private void Store(PublicationListResponse list)
        {
            string email = Email, code = ServiceCode;
            DateTime now = DateTime.Now;
            List<BookRecord> rows = Books(false);
            int nextSort = rows.Select(r => (r.SortOrder ?? 0) + 1).DefaultIfEmpty(0).Max();
            int nextGroup = rows.Select(r => (r.GroupOrder ?? 0) + 1).DefaultIfEmpty(0).Max();
            var listed = new HashSet<int>();
            var types = list.Groups.ToDictionary(g => g.GroupID, g => g.GroupType);
            var inner = new Dictionary<int, int>();
            Db.Execute("DELETE FROM GroupMapping WHERE Email = ? AND ServiceCode = ?", email, code);

            foreach (Publication title in list.Titles)
            {
                int groupId = title.Group?.GroupID ?? 0;
                BookRecord row = rows.Find(r => r.BookId == title.BookId && (r.GroupID ?? 0) == groupId);
                if (row == null)
                {
                    BookRecord same = rows.Find(r => r.BookId == title.BookId);
                    BookRecord member = groupId == 0 ? null : rows.Find(r => r.GroupID == groupId);
                    row = new BookRecord
                    {
                        Email = email,
                        ServiceCode = code,
                        BookId = title.BookId,
                        GroupID = groupId,
                        SortOrder = nextSort++,
                        GroupOrder = member?.GroupOrder ?? nextGroup++,
                        GroupInnerOrder = rows.Where(r => groupId != 0 && r.GroupID == groupId).Select(r => (r.GroupInnerOrder ?? 0) + 1).DefaultIfEmpty(0).Max(),
                        LocalVersion = same?.LocalVersion ?? 0,
                        Status = same?.Status ?? (int)PublicationStatusEnum.NotDownLoaded,
                        InstalledDate = same?.InstalledDate,
                        LocalSize = same?.LocalSize ?? 0
                    };
                    rows.Add(row);
                }
                Fill(row, title, types, now);
                if (row.RowId == 0)
                {
                    Db.Insert(row);
                }
                else
                {
                    Db.Update(row);
                }
                listed.Add(row.RowId);

                if (groupId != 0)
                {
                    int position;
                    inner.TryGetValue(groupId, out position);
                    inner[groupId] = position + 1;
                    Db.Insert(new GroupMappingRecord { GroupID = groupId, BookID = title.BookId, Email = email, ServiceCode = code, SortOrder = position, GroupType = (int)row.GroupType });
                }
            }

            foreach (BookRecord gone in rows.Where(r => !listed.Contains(r.RowId)))
            {
                Db.Execute("DELETE FROM DLBook WHERE RowId = ?", gone.RowId);
                if (!list.Titles.Exists(t => t.BookId == gone.BookId))
                {
                    RemovePackage(gone.BookId);
                }
            }

            for (int i = 0; i < list.Groups.Count; i++)
            {
                var group = list.Groups[i];
                Db.Execute("DELETE FROM GroupCovers WHERE ServiceCode = ? AND GroupId = ?", code, group.GroupID);
                Db.Insert(new GroupCoverRecord
                {
                    ServiceCode = code,
                    GroupId = group.GroupID,
                    PrimaryColor = group.ColorPrimary,
                    SecondaryColor = group.ColorSecondary,
                    FontColor = group.FontColor,
                    ImageBase64String = group.ImageBase64String,
                    GroupName = group.GroupName,
                    SortOrder = i,
                    LSST = now.ToString("o")
                });
            }
        }

        /// <summary>
        /// Copies the service's fields of a title into its row and works out its state: Deleted stays; never
        /// installed is NotDownLoaded; installed at an older version than offered is NewVersionAvailable with the
        /// versions between as UpdateCount; otherwise NoUpdateAvailable.
        /// </summary>
        private static void Fill(BookRecord row, Publication title, Dictionary<int, GroupType> types, DateTime now)
        {
            int groupId = row.GroupID ?? 0;
            GroupType type;
            types.TryGetValue(groupId, out type);
            row.Name = title.Name;
            row.Author = title.Author;
            row.DpsiCode = title.DpsiCode ?? string.Empty;
            row.CurrentVersion = title.CurrentVersion;
            row.IsLoan = title.IsLoan;
            row.DaysRemaining = title.DaysRemaining;
            row.Size = title.Size;
            row.LastUpdatedDate = title.LastUpdatedDate;
            row.CurrencyDate = title.CurrencyDate;
            row.PracticeArea = title.PracticeArea;
            row.SubCategory = title.SubCategory;
            row.Description = title.Description;
            row.ColorPrimary = title.ColorPrimary;
            row.ColorSecondary = title.ColorSecondary;
            row.FontColor = title.FontColor;
            row.IsFTC = title.IsFTC;
            row.IsCTTitle = title.IsCTTitle;
            row.CTSummary = title.CTSummary;
            row.HVSummary = title.HVSummary;
            row.HVDateIndicator = title.HVDateIndicator;
            row.IsAdditionalTitle = title.IsAdditionalTitle;
            row.AddedGuideCard = Names(title.AddedGuideCard);
            row.DeletedGuideCard = Names(title.DeletedGuideCard);
            row.UpdatedGuideCard = Names(title.UpdatedGuideCard);
            row.ImageBase64String = title.ImageBase64String;
            row.LastImageSyncTime = now;
            row.GroupName = groupId == 0 ? null : title.Group.GroupName;
            row.GroupType = (int)type;

            if (row.Status == (int)PublicationStatusEnum.Deleted)
            {
                row.UpdateCount = 0;
            }
            else if (row.LocalVersion <= 0)
            {
                row.Status = (int)PublicationStatusEnum.NotDownLoaded;
                row.UpdateCount = 0;
            }
            else if (row.CurrentVersion > row.LocalVersion)
            {
                row.Status = (int)PublicationStatusEnum.NewVersionAvailable;
                row.UpdateCount = row.CurrentVersion - row.LocalVersion;
            }
            else
            {
                row.Status = (int)PublicationStatusEnum.NoUpdateAvailable;
                row.UpdateCount = 0;
            }
        }

        private static Publication ToPublication(BookRecord row)
        {
            return new Publication
            {
                BookId = row.BookId,
                Name = row.Name,
                Author = row.Author,
                CountryCode = row.ServiceCode,
                ColorPrimary = row.ColorPrimary,
                ColorSecondary = row.ColorSecondary,
                FontColor = row.FontColor,
                IsLoan = row.IsLoan,
                Size = row.Size,
                DaysRemaining = row.DaysRemaining,
                LastUpdatedDate = row.LastUpdatedDate,
                UpdateCount = row.UpdateCount,
                PublicationStatus = (PublicationStatusEnum)row.Status,
                CurrentVersion = row.CurrentVersion,
                InstalledDate = row.InstalledDate,
                CurrencyDate = row.CurrencyDate,
                PracticeArea = row.PracticeArea,
                SubCategory = row.SubCategory,
                DpsiCode = row.DpsiCode ?? string.Empty,
                AddedGuideCard = Cards(row.AddedGuideCard),
                DeletedGuideCard = Cards(row.DeletedGuideCard),
                UpdatedGuideCard = Cards(row.UpdatedGuideCard),
                Description = row.Description,
                LocalSize = row.LocalSize,
                IsFTC = row.IsFTC,
                IsCTTitle = row.IsCTTitle,
                CTSummary = row.CTSummary,
                HVSummary = row.HVSummary,
                HVDateIndicator = row.HVDateIndicator,
                Group = new PublicationGroupInfo { GroupID = row.GroupID ?? 0, GroupName = row.GroupName },
                ImageBase64String = row.ImageBase64String,
                IsAdditionalTitle = row.IsAdditionalTitle
            };
        }

        private static string Names(List<GuideCard> cards)
        {
            return JsonConvert.SerializeObject((cards ?? new List<GuideCard>()).Select(c => c.Name));
        }

        private static List<GuideCard> Cards(string names)
        {
            return string.IsNullOrEmpty(names) ? new List<GuideCard>()
                : JsonConvert.DeserializeObject<List<string>>(names).Select(n => new GuideCard { Name = n }).ToList();
        }

        /// <summary>
        /// Removes a title's unpacked files and, since they can no longer be opened, its recent history.
        /// </summary>
        private static void RemovePackage(int bookId)
        {
            Db.Execute("DELETE FROM RecentHistory WHERE BookId = ?", bookId);
            IDirectory directory = GlobalAccess.DirectoryService;
            string folder = Path.Combine(PackageFolder, bookId.ToString());
            if (directory.DirectoryExists(folder))
            {
                directory.DeleteDirectory(folder);
            }
        }
    }
}
