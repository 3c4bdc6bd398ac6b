/*
 * Drives PublicationsPageViewModel, the page of title and group cards, with its title card view
 * models and UpdatePageViewModel. Each test builds a page, awaits LoadData for the service list,
 * then acts through the page, a card or a published event and checks the cards shown and what
 * PublicationUtil has stored. The container supplies an event aggregator shared with the test, the
 * module's own Network and a ZipFileManager on the per-test database.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Interface;
using ZalsaRen.Red.Common.Services;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Implementation;
using ZalsaRen.Red.WPF.Module.Properties;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.Tests
{
    /// <summary>
    /// My loose-leafs page and its title cards, over the module's own zip and network services and the ContentServer
    /// stand-in.
    /// </summary>
    public class PublicationsPageTests : IClassFixture<ContentServerFixture>, IDisposable
    {
        private readonly ContentServerFixture server;
        private readonly EventAggregator events = new EventAggregator();

        public PublicationsPageTests(ContentServerFixture server)
        {
            this.server = server;
            var dir = server.SignInReader();
            IoCContainer.Instance.RegisterInstance<IEventAggregator>(events);
            IoCContainer.Instance.RegisterInstance<INetwork>(new Network());
            IoCContainer.Instance.RegisterInstance<IPackageFile>(new ZipFileManager(dir));
        }

        public void Dispose()
        {
            ConfigurationService.CountriesFilePath = null;
            // EXPANDED_GROUP is static, so a group expanded in one test would otherwise carry into
            // the next test's page.
            PublicationsPageViewModel.EXPANDED_GROUP = null;
        }

        /// <summary>The shown cards: a group as "name(titles)", a title by its id.</summary>
        private static string Cards(PublicationsPageViewModel page)
        {
            // A grouped card shows its group name and child count; a lone title shows its id.
            return string.Join(" ", page.FiltedPublications.Select(p => p.GroupDynamicInfo.IsGrouped
                ? p.GroupCover.GroupName + "(" + p.GroupDynamicInfo.ChildrenNoInGroup + ")" : p.BookId.ToString()));
        }

        private static PublicationViewModel Title(PublicationsPageViewModel page, int bookId)
        {
            // Single throws unless exactly one loaded title has the id.
            return page.Publications.Single(p => p.BookId == bookId);
        }

        [Fact]
        public async Task TheListLoadsFiltersAndShowsADownloadAndThenItsUpdate()
        {
            var page = new PublicationsPageViewModel();
            await page.LoadData();
            // Four cards for six titles, since each group takes one card.
            Assert.Equal("Tax Library(2) 401 Property Loans(2) 402", Cards(page));
            var loans = page.FiltedPublications[2].GroupDynamicInfo;
            // All of group 20 are loans but only 302 has expired, so the group is not all expired
            // and offers both titles for download.
            Assert.Equal((true, false, "2 Downloads available"), (loans.IsAllLoan, loans.IsAllExpired, loans.GroupStatusLable));
            Assert.Equal("14" + Resources.DaysRemainingText, Title(page, 301).LoanInfo);
            Assert.Equal((false, true), (Title(page, 302).Expired, Title(page, 302).ShowDownloadBtn));   // never downloaded

            page.SelectedFilter = "Loan";
            Assert.Equal("Property Loans(2)", Cards(page));
            page.SelectedFilter = "Subscription";
            // The ungrouped 401 and 402 count as subscription titles.
            Assert.Equal("Tax Library(2) 401 402", Cards(page));
            page.SelectedFilter = "All";

            var card = Title(page, 401);
            // Downloading through the card leaves it up to date, with the open button shown and
            // progress at 100.
            await card.Download(true);
            Assert.Equal((PublicationStatusEnum.NoUpdateAvailable, true, Resources.UpToDateText, 100),
                (card.PublicationStatus, card.ShowOpenBtn, card.BookStatusLabel1, card.DownloadProgressValue));
            Assert.True(File.Exists(Path.Combine(GlobalAccess.DirectoryService.GetAppRootPath(), "Publications", "401", "toc.json")));
            // With no update pending the count is an empty string, not "0".
            Assert.Equal(string.Empty, page.UpdateAvaliableCount);

            server.OfferVersion(401, 3);

            // A second page starts from the stored list at once, before the service answers.
            var again = new PublicationsPageViewModel();
            // LoadData is not awaited yet: the stored cards are already in place and the progress
            // ring is off when control returns.
            Task online = again.LoadData();
            Assert.Equal("Tax Library(2) 401 Property Loans(2) 402", Cards(again));
            Assert.False(again.IsProgressRingActive);
            await online;

            await page.LoadData();
            // The reload updates the existing card in place, so the same view model instance
            // reports the new version.
            Assert.Same(card, Title(page, 401));
            Assert.Equal((PublicationStatusEnum.NewVersionAvailable, true, "2" + Resources.UpdatesAvailableText),
                (card.PublicationStatus, card.ShowUpdateBtn, card.BookStatusLabel1));
            // One title, 401, now has an update.
            Assert.Equal("1", page.UpdateAvaliableCount);
        }

        [Fact]
        public async Task DeletingATitleOrAGroupRemovesItsCards()
        {
            var page = new PublicationsPageViewModel();
            await page.LoadData();

            await page.RemovePublication(401);   // the header menu
            Assert.Equal("Tax Library(2) Property Loans(2) 402", Cards(page));

            PublicationUtil.Instance.DeletePublicationGroup(20);   // a group card, once confirmed
            // The page drops the group card on the event; the reload below shows the deletion is
            // also stored.
            events.GetEvent<GroupDeletedEvent>().Publish(20);
            Assert.Equal("Tax Library(2) 402", Cards(page));

            await page.LoadData();
            Assert.Equal("Tax Library(2) 402", Cards(page));

            page.ExpandGroup(page.FiltedPublications[0]);   // the next page expands it again
            PublicationUtil.Instance.DeletePublicationGroup(10);
            PublicationUtil.Instance.DeletePublicationByUser(402);
            var empty = new PublicationsPageViewModel();
            await empty.LoadData();
            // With every title deleted, a new page has Publications null and no expanded group,
            // although the previous page expanded one.
            Assert.Equal((null, false), (empty.Publications, empty.IsGroupExpand));
        }

        [Fact]
        public async Task ACardDraggedInGroupModeLandsAfterTheWholeCardBeforeIt()
        {
            var page = new PublicationsPageViewModel();
            await page.LoadData();
            var cards = page.FiltedPublications;
            var tax = cards[0];
            cards.Remove(tax);
            // Editing FiltedPublications saves at once: Tax Library, 401, Property Loans, 402
            // becomes 401, Property Loans, Tax Library, 402, and a group card moves both its
            // titles.
            cards.Insert(2, tax);   // dropped after Property Loans
            Assert.Equal("0:401 20:301,302 10:201,202 0:402", PublicationTests.Shape(PublicationUtil.Instance.GetPublicationGroupOffline()));

            var single = cards[3];
            cards.Remove(single);
            // cards[3] is now 402; inserting it at index 2 puts it between Property Loans and Tax
            // Library.
            cards.Insert(2, single);   // 402 dropped after Property Loans
            Assert.Equal("0:401 20:301,302 0:402 10:201,202", PublicationTests.Shape(PublicationUtil.Instance.GetPublicationGroupOffline()));
        }

        [Fact]
        public async Task ReorderingAGroupUnderALoanFilterKeepsItsOtherMembers()
        {
            // The library file gains a non-loan holding of 401 in group 20; EditLibrary returns
            // the file's previous text, which the finally block writes back.
            string saved = server.EditLibrary(library => ((JArray)library["holdings"]).Add(JObject.FromObject(
                new { email = "reader@example.com", bookId = 401, groupID = 20, isLoan = false, daysRemaining = 0 })));
            try
            {
                var page = new PublicationsPageViewModel();
                await page.LoadData();
                page.SelectedFilter = "Loan";
                // Under the Loan filter only Property Loans is shown, so it is card 0.
                page.ExpandGroup(page.FiltedPublications[0]);
                var members = page.SelectedPublicationsInGroup;
                var last = members[1];
                members.Remove(last);
                members.Insert(0, last);
                // Moving the member at index 1, 302, to the front saves group 20 as 302, 301, and
                // the non-loan 401 the filter hid stays in the group, so 401 appears twice: once
                // alone and once in group 20.
                Assert.Equal(new[] { 201, 202, 401, 302, 301, 401, 402 }, page.Publications.Select(p => p.BookId));
            }
            finally
            {
                File.WriteAllText(Path.Combine(server.DataDir, "library.json"), saved);
            }
        }

        [Fact]
        public async Task ATitleDeletedOnTheUpdatePageLeavesItsList()
        {
            var page = new PublicationsPageViewModel();
            await page.LoadData();
            await Title(page, 402).Download(true);
            server.OfferVersion(402, 5);
            // Only 402 is downloaded and then offered a new version, so after the reload it is the
            // one title with an update.
            await page.LoadData();

            var updates = new UpdatePageViewModel();
            var parameters = new NavigationParameters { { "allPublicationviewModel", page.Publications } };
            updates.OnNavigatedTo(OrganiseTests.Navigation(parameters));
            // The update page keeps only the titles with an update from the list it is handed.
            Assert.Equal(new[] { 402 }, updates.PublicationsCollection.Select(p => p.BookId));

            PublicationUtil.Instance.DeletePublicationByUser(402);   // the card's Delete, once confirmed
            events.GetEvent<PublicationDeletedEvent>().Publish(402);
            // Removing the update page's last title leaves its collection null rather than empty.
            Assert.Null(updates.PublicationsCollection);
        }
    }
}
