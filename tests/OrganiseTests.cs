/*
 * Drives the Organise page view model, PublicationManagementViewModel, over titles the constructor
 * fetches from the content server and stores. Each step replaces a page collection, calls
 * ReorderPublications with the group being reordered (0 for the top level) and reads the stored
 * group or flat order back through PublicationUtil. Group mode and flat mode keep separate saved
 * orders, and setting IsGroupModeOn reloads the page from the order of the new mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;
using Xunit;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Services;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.Tests
{
    /// <summary>The Organise page's view model over titles stored from the ContentServer stand-in.</summary>
    public class OrganiseTests : IClassFixture<ContentServerFixture>
    {
        public OrganiseTests(ContentServerFixture server)
        {
            server.SignInReader();
            IoCContainer.Instance.RegisterInstance<IEventAggregator>(new EventAggregator());
            // Fetching the online list fills the local store that the page and PublicationUtil's
            // offline calls read.
            Assert.Equal(RequestStatusEnum.Success, PublicationUtil.Instance.GetPublicationGroupOnline().Result.RequestStatus);
            // Other tests point the countries file at an unreachable port, so the path is cleared
            // here.
            ConfigurationService.CountriesFilePath = null;
        }

        private static int[] Ids(IEnumerable<PublicationViewModel> list) => list.Select(p => p.BookId).ToArray();

        /// <summary>The context a region hands a view model it navigates to with these parameters.</summary>
        internal static NavigationContext Navigation(NavigationParameters parameters)
        {
            // NavigationContext is built through its non-public constructor by reflection, with
            // the parameters as its single argument, so OnNavigatedTo can be called without a
            // region.
            return (NavigationContext)Activator.CreateInstance(typeof(NavigationContext), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { parameters }, null);
        }

        /// <summary>What the view's arrow does: swaps a row with the one above and hands the new order over.</summary>
        private static ObservableCollection<PublicationViewModel> MoveUp(ObservableCollection<PublicationViewModel> rows, int index)
        {
            // index must be at least 1; 0 would read position -1 and throw. A new collection is
            // returned so the page's setter receives a different instance.
            var order = rows.ToList();
            (order[index - 1], order[index]) = (order[index], order[index - 1]);
            return new ObservableCollection<PublicationViewModel>(order);
        }

        [Fact]
        public void MovesAreSavedInBothModesAndTheModeSwitchReadsThemBack()
        {
            // Both members are static on PublicationsPageViewModel, so they are set here rather
            // than left to whatever another test stored.
            PublicationsPageViewModel.GroupCoversList = new List<PublicationCoverModel>();
            PublicationsPageViewModel.IsBookIdUnique = true;
            var page = new PublicationManagementViewModel();
            var titles = PublicationUtil.Instance.GetPublicationOffline().Select(p => new PublicationViewModel(p)).ToList();
            var parameters = new NavigationParameters { { "allPublicationviewModel", titles } };
            page.OnNavigatedTo(Navigation(parameters));
            Assert.True(page.IsGroupModeOn);
            // In group mode a group shows as one row, its first title: 201 for group 10 and 301
            // for group 20.
            Assert.Equal(new[] { 201, 401, 301, 402 }, Ids(page.PublicationsCollection));

            page.PublicationsCollection = MoveUp(page.PublicationsCollection, 3);
            // Swapping rows 2 and 3 gives 201, 401, 402, 301; ReorderPublications(0) saves this as
            // the top-level order, with 402 now ahead of group 20.
            page.ReorderPublications(0);
            Assert.Equal("10:201,202 0:401 0:402 20:301,302", PublicationTests.Shape(PublicationUtil.Instance.GetPublicationGroupOffline()));

            page.ExpandGroup(page.PublicationsCollection[3]);
            // Row 3 is now group 20, whose header names the group and counts its two titles.
            Assert.Equal((true, "Property Loans : 2 titles"), (page.IsGroupExpand, page.GroupName));
            page.SelectedPublicationsInGroup = MoveUp(page.SelectedPublicationsInGroup, 1);
            // Moving the second member up saves group 20's inner order as 302, 301, so after
            // collapsing the group's row is represented by 302.
            page.ReorderPublications(20);
            page.CollapseGroup();
            Assert.Equal(new[] { 201, 401, 402, 302 }, Ids(page.PublicationsCollection));
            Assert.Equal("10:201,202 0:401 0:402 20:302,301", PublicationTests.Shape(PublicationUtil.Instance.GetPublicationGroupOffline()));

            // Turning group mode off is saved to settings and loads the flat order, which still
            // follows the service order because the moves above changed only the group order.
            page.IsGroupModeOn = false;
            Assert.False(SettingsUtil.Instance.GetGroupMode());
            Assert.Equal(new[] { 201, 202, 401, 301, 302, 402 }, Ids(page.PublicationsCollection));
            page.PublicationsCollection = MoveUp(page.PublicationsCollection, 5);
            page.ReorderPublications(0);
            // Swapping the last two flat rows is saved as the flat order only.
            Assert.Equal(new[] { 201, 202, 401, 301, 402, 302 }, PublicationUtil.Instance.GetPublicationOffline().Select(p => p.BookId));

            page.IsGroupModeOn = true;
            // Back in group mode, the group order saved earlier returns unchanged.
            Assert.Equal(new[] { 201, 401, 402, 302 }, Ids(page.PublicationsCollection));

            var stray = PublicationUtil.Instance.GetPublicationOffline()[0];
            stray.BookId = 999;
            titles[0] = new PublicationViewModel(stray);
            page.OnNavigatedTo(Navigation(new NavigationParameters { { "allPublicationviewModel", titles } }));
            page.IsGroupModeOn = false;
            // The navigation list held 999 in place of 201, yet the flat list still shows the six
            // stored titles in their saved order, 201 included and 999 absent.
            Assert.Equal(new[] { 201, 202, 401, 301, 402, 302 }, Ids(page.PublicationsCollection));
        }
    }
}
