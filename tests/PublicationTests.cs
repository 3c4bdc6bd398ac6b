/*
 * Covers PublicationUtil's online list, download, update, delete and reorder paths against the
 * content server fixture and a per-test database. Every call that returns a Task is blocked on
 * with Result, so the steps of a test run in a fixed order. Online() fetches and stores the
 * service list and fails the test unless the request succeeds; Offline and Shape read the stored
 * groups back. The network service is replaced by TestNetwork so the flow limit can be set, and
 * the package service by a ZipFileManager rooted in the test database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Interface;
using ZalsaRen.Red.Common.Services;
using ZalsaRen.Red.WPF.Module.Implementation;

namespace ZalsaRen.Red.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor signs a reader in and
    /// registers services again before every test, and Dispose runs after it.
    /// </summary>
    public class PublicationTests : IClassFixture<ContentServerFixture>, IDisposable
    {
        /// <summary>
        /// The group order the service lists, as Shape prints it; group 0 entries are titles
        /// outside any group.
        /// </summary>
        private const string ServiceOrder = "10:201,202 0:401 20:301,302 0:402";
        private readonly ContentServerFixture server;
        private readonly TestDatabase dir;
        /// <summary>
        /// Starts without a limit; the download test lowers Limit to reach the over-limit branch.
        /// </summary>
        private readonly TestNetwork network = new TestNetwork();

        public PublicationTests(ContentServerFixture server)
        {
            this.server = server;
            dir = server.SignInReader();
            IoCContainer.Instance.RegisterInstance<INetwork>(network);
            IoCContainer.Instance.RegisterInstance<IPackageFile>(new ZipFileManager(dir));
        }

        public void Dispose()
        {
            // One test points the countries file at an unused port, so the path is cleared after
            // every test.
            ConfigurationService.CountriesFilePath = null;
        }

        private static PublicationUtil Util => PublicationUtil.Instance;

        /// <summary>"group:book,book" per entry, e.g. "10:201,202 0:401".</summary>
        internal static string Shape(List<PublicationGroup> groups)
        {
            return string.Join(" ", groups.Select(g => g.GroupID + ":" + string.Join(",", g.SortedPublications.Select(p => p.BookId))));
        }

        private static List<PublicationGroup> Online()
        {
            var result = Util.GetPublicationGroupOnline().Result;
            Assert.Equal(RequestStatusEnum.Success, result.RequestStatus);
            return result.PublicationViewModels;
        }

        private static Publication Offline(int bookId)
        {
            // Searches every stored group for the title; First throws if it is not stored.
            return Util.GetPublicationGroupOffline().SelectMany(g => g.SortedPublications).First(p => p.BookId == bookId);
        }

        private static DownloadResult Download(int bookId, CancellationToken token = default, Action<int, long> progress = null, bool checkLimitation = true)
        {
            // Blocks on the download task; progress receives a percentage and a byte count.
            return Util.DownloadPublicationByBookId(bookId, token, progress, checkLimitation).Result;
        }

        [Fact]
        public void OnlineListIsStoredAndComesBackOfflineInTheSameOrder()
        {
            var groups = Online();
            Assert.Equal(ServiceOrder, Shape(groups));
            // groups[2] is group 20, the loan group with a cover; groups[1] is the lone 401, which
            // has no cover.
            Assert.Equal((GroupType.Loan, "Property Loans"), (groups[2].GroupType, groups[2].GroupCover.GroupName));
            Assert.Equal(GroupType.Subscription, groups[0].GroupType);
            Assert.Null(groups[1].GroupCover);
            var expired = groups[2].SortedPublications[1];
            // Title 302 is a loan three days past its end, so DaysRemaining is negative.
            Assert.Equal((true, -3, "2025 edition"), (expired.IsLoan, expired.DaysRemaining, expired.HVDateIndicator));
            Assert.All(groups.SelectMany(g => g.SortedPublications), p => Assert.Equal(PublicationStatusEnum.NotDownLoaded, p.PublicationStatus));
            Assert.Equal(new[] { "Div 7A" }, groups[0].SortedPublications[0].AddedGuideCard.Select(c => c.Name));
            SyncUtil.Instance.RequestSyncAction();
            // A sync is only requested, so the test spins for up to 10 seconds until a last-synced
            // time is stored.
            Assert.True(SpinWait.SpinUntil(() => SettingsUtil.Instance.GetLastSyncedTime() != string.Empty, 10000));

            // Reopening the database shows the order was persisted, not just held in memory.
            dir.Reopen();
            Assert.Equal(ServiceOrder, Shape(Util.GetPublicationGroupOffline()));
            // The flat order is the service order flattened group by group.
            Assert.Equal(new[] { 201, 202, 401, 301, 302, 402 }, Util.GetPublicationOffline().Select(p => p.BookId));
            Assert.True(Util.IsInSameGroup(202, 201, null));
            Assert.False(Util.IsInSameGroup(201, 401, null));
        }

        [Fact]
        public void DownloadInstallsWithProgressAndStopsWhenCancelledOrOverTheLimit()
        {
            Online();
            var steps = new List<(int percent, long bytes)>();
            var result = Download(401, progress: (p, b) => steps.Add((p, b)));
            Assert.Equal((DownLoadEnum.Succeed, 401, PublicationStatusEnum.NoUpdateAvailable), (result.DownloadStatus, result.Publication.BookId, result.Publication.PublicationStatus));
            Assert.Equal(100, steps.Last().percent);
            // At 90 percent the byte count equals the title's size, and the last step reports 100.
            Assert.Contains(steps, s => s.percent == 90 && s.bytes == result.Publication.Size);
            Assert.True(DictionaryUtil.IsDictionaryDownloaded(401));
            Assert.Single(PublicationContentUtil.Instance.GetIndexEntries(401), e => e.Title == "Hearsay" && e.TocId == 1);
            // The zip is removed once unpacked, while the dictionary and index built from it
            // remain.
            Assert.False(File.Exists(Path.Combine(dir.Root, "Publications", "401.zip")));

            var cancelled = new CancellationTokenSource();
            cancelled.Cancel();
            // A token cancelled before the call yields Canceled, with no folder created and the
            // stored status left at NotDownLoaded.
            Assert.Equal(DownLoadEnum.Canceled, Download(402, cancelled.Token).DownloadStatus);
            Assert.False(Directory.Exists(Path.Combine(dir.Root, "Publications", "402")));
            Assert.Equal(PublicationStatusEnum.NotDownLoaded, Offline(402).PublicationStatus);

            // A limit of 100 bytes is below the package size, so the check refuses the download
            // unless checkLimitation is false.
            network.Limit = 100;
            Assert.Equal(DownLoadEnum.OverLimit, Download(402).DownloadStatus);
            Assert.Equal(DownLoadEnum.Succeed, Download(402, checkLimitation: false).DownloadStatus);
            Assert.Equal(DownLoadEnum.Failed, Download(302, checkLimitation: false).DownloadStatus);   // the loan has expired
        }

        [Fact]
        public void FailuresOfTheServiceMapToTheirStatuses()
        {
            Online();
            // A token the service no longer accepts maps to Expired.
            GlobalAccess.Instance.CurrentUserInfo.Token = "stale";
            Assert.Equal(RequestStatusEnum.Expired, Util.GetPublicationGroupOnline().Result.RequestStatus);

            // With the countries file pointing at a free loopback port where nothing listens, both
            // the list request and a download fail at the network.
            ConfigurationService.CountriesFilePath = ContentServerFixture.CountriesAt("http://127.0.0.1:" + ContentServerFixture.FreePort());
            Assert.Equal(RequestStatusEnum.Failed, Util.GetPublicationGroupOnline().Result.RequestStatus);
            Assert.Equal(DownLoadEnum.Network_Failed, Download(401).DownloadStatus);
            // A failed refresh leaves the stored order untouched.
            Assert.Equal(ServiceOrder, Shape(Util.GetPublicationGroupOffline()));
        }

        [Fact]
        public void ARaisedVersionIsAnUpdateThatDownloads()
        {
            Online();
            Download(201);
            // The fixture raises 201's version on the server, so the next refresh sees a newer
            // version than the installed one.
            server.OfferVersion(201, 5);

            var book = Online()[0].SortedPublications[0];
            // The refresh only marks the installed title as NewVersionAvailable; nothing is
            // downloaded yet.
            Assert.Equal((201, PublicationStatusEnum.NewVersionAvailable, 2), (book.BookId, book.PublicationStatus, book.UpdateCount));
            var result = Download(201);
            Assert.Equal((DownLoadEnum.Succeed, PublicationStatusEnum.NoUpdateAvailable, 5, 0),
                (result.DownloadStatus, result.Publication.PublicationStatus, result.Publication.CurrentVersion, result.Publication.UpdateCount));
            Assert.Equal(PublicationStatusEnum.NoUpdateAvailable, Online()[0].SortedPublications[0].PublicationStatus);
        }

        [Fact]
        public void DeletedTitlesAndGroupsStayDeletedAfterARefresh()
        {
            Online();
            Download(401);
            PublicationContentUtil.Instance.AddRecentHistory(401, 1);
            // Deleting a title the user downloaded also removes its folder and its recent-history
            // entry.
            Util.DeletePublicationByUser(401);
            Assert.False(Directory.Exists(Path.Combine(dir.Root, "Publications", "401")));
            Assert.Empty(PublicationContentUtil.Instance.GetRecentHistory(10));
            // Deleting group 20 takes both of its titles, 301 and 302.
            Util.DeletePublicationGroup(20);

            var statuses = Online().SelectMany(g => g.SortedPublications).ToDictionary(p => p.BookId, p => p.PublicationStatus);
            // After a refresh the service still lists the deleted titles, but with status Deleted,
            // and the stored list leaves them out.
            Assert.Equal(new[] { 401, 301, 302 }, statuses.Where(s => s.Value == PublicationStatusEnum.Deleted).Select(s => s.Key));
            Assert.Equal(new[] { 201, 202, 402 }, Util.GetPublicationOffline().Select(p => p.BookId));
        }

        [Fact]
        public void SavedOrdersOutliveARefreshInBothModes()
        {
            Online();
            // Reorders inside group 10 only; the order of groups is unchanged.
            Util.ReorderInternalPublicationOfGroup(new List<int> { 202, 201 }, 10);
            Assert.Equal("10:202,201 0:401 20:301,302 0:402", Shape(Util.GetPublicationGroupOffline()));

            Util.ReorderPublicationGroup(new List<PublicationGroupInput>
            {
                new PublicationGroupInput(new List<int> { 402 }, 0),
                new PublicationGroupInput(new List<int> { 302, 301 }, 20),
                new PublicationGroupInput(new List<int> { 202, 201 }, 10),
                new PublicationGroupInput(new List<int> { 401 }, 0)
            });
            // The new top-level order, with each group's inner order, survives the online refresh.
            Assert.Equal("0:402 20:302,301 10:202,201 0:401", Shape(Online()));

            SettingsUtil.Instance.CloseGroup();
            Util.OrganiseDlsOrder(new List<int> { 301, 401, 201, 402, 202, 302 });
            // With groups closed, the online list comes back as one entry per title in the saved
            // flat order, each labelled with its group.
            Assert.Equal("20:301 0:401 10:201 0:402 10:202 20:302", Shape(Online()));
            SettingsUtil.Instance.OpenGroup();
            // Reopening groups restores the group order saved earlier; the flat order is kept
            // apart from it.
            Assert.Equal("0:402 20:302,301 10:202,201 0:401", Shape(Util.GetPublicationGroupOffline()));
        }

        [Fact]
        public void AnOrderConfirmedInGroupModeOrdersTheGroups()
        {
            Online();
            // The Organise dialog's Confirm: a group takes the place of its first title, its titles keep the list's order.
            Util.OrganiseDlsOrder(new List<int> { 302, 201, 401, 202, 301, 402 });
            // Trace: 302 comes first, so group 20 leads with 302 then 301; 201 brings group 10
            // next as 201, 202; 401 and 402 follow alone.
            Assert.Equal("20:302,301 10:201,202 0:401 0:402", Shape(Util.GetPublicationGroupOffline()));
        }

        [Fact]
        public void TwoListRefreshesAtOnceEachEndAsAlone()
        {
            Online();
            foreach (int gone in new[] { 998, 999 })   // titles the service no longer lists: removing them asks the folder
            {
                // Rows for 998 and 999 are added for the signed-in reader, so each refresh has
                // stale rows to remove.
                GlobalAccess.Instance.Connection.Execute("INSERT INTO DLBook (BookId, Email, ServiceCode, GroupID) VALUES (?, ?, 'AU', 0)",
                    gone, GlobalAccess.Instance.CurrentUserInfo.Email);
            }
            int firstThread = 0;
            var firstIn = new ManualResetEventSlim();
            var secondIn = new ManualResetEventSlim();
            var releaseFirst = new ManualResetEventSlim();
            var releaseSecond = new ManualResetEventSlim();
            // The hook stalls each refresh inside its directory check until the test releases it,
            // so the two refreshes can be held overlapping.
            dir.OnDirectoryExists = path =>
            {
                int thread = Environment.CurrentManagedThreadId;
                // The first thread to arrive claims firstThread through CompareExchange; later
                // calls from that thread also count as first, and any other thread as second.
                bool isFirst = Interlocked.CompareExchange(ref firstThread, thread, 0) == 0 || firstThread == thread;
                (isFirst ? firstIn : secondIn).Set();
                (isFirst ? releaseFirst : releaseSecond).Wait();
            };

            // The first refresh runs on the thread pool, and the test waits up to 10 seconds for
            // it to reach the hook.
            var first = Task.Run(() => Util.GetPublicationGroupOnline().Result);
            Assert.True(firstIn.Wait(10000));
            var second = Task.Run(() => Util.GetPublicationGroupOnline().Result);
            secondIn.Wait(1000);   // reached only while the first refresh's transaction is open, when they overlap
            releaseFirst.Set();
            // The first refresh is released before the second and must finish successfully on its
            // own.
            Assert.Equal(RequestStatusEnum.Success, first.Result.RequestStatus);
            releaseSecond.Set();
            Assert.Equal(RequestStatusEnum.Success, second.Result.RequestStatus);
            // Both succeed, and the store holds the plain service order, with 998 and 999 gone and
            // no entry lost or repeated.
            Assert.Equal("10:201,202 0:401 20:301,302 0:402", Shape(Util.GetPublicationGroupOffline()));
        }

        private sealed class TestNetwork : INetwork
        {
            /// <summary>
            /// long.MaxValue lets every download through until a test sets a lower limit.
            /// </summary>
            public long Limit { get; set; } = long.MaxValue;

            /// <summary>
            /// Always reports LAN, whatever URL is given.
            /// </summary>
            public NetworkTypeEnum GetNetworkType(string url = null) => NetworkTypeEnum.LAN;

            public long GetFlowLimitation() => Limit;
        }
    }
}
