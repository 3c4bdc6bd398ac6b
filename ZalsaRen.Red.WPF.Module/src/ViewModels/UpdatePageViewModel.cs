using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Interface;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Notification;
using ZalsaRen.Red.WPF.Module.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.PubSubEvents;
using Microsoft.Practices.Prism.Regions;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{

    /// <summary>
    /// Used to compare if the 2 book object are same
    /// </summary>
    public class PublicationViewModelEqualityComparer : IEqualityComparer<PublicationViewModel>
    {
        /// <summary>
        /// Two items count as equal only when neither is grouped and both share a BookId, so
        /// grouped entries are never merged as duplicates.
        /// </summary>
        public bool Equals(PublicationViewModel x, PublicationViewModel y)
        {
            return x is not null &&
                   y is not null &&
                   !x.GroupDynamicInfo.IsGrouped &&
                   !y.GroupDynamicInfo.IsGrouped &&
                   x.BookId == y.BookId;
        }


        public int GetHashCode(PublicationViewModel obj)
        {
            if (obj == null)
                return 0;

            // The hash comes from ToString, so items that compare equal only fall into the same
            // bucket when their ToString output matches too.
            return obj.ToString().GetHashCode();
        }

    }

    /// <summary>
    /// Used to compare if the 2 book object are same for update
    /// </summary>
    public class PublicationUpdateViewModelEqualityComparer : IEqualityComparer<PublicationViewModel>
    {
        /// <summary>
        /// Unlike the comparer above, grouping is ignored here: any two items with the same BookId
        /// count as one update.
        /// </summary>
        public bool Equals(PublicationViewModel x, PublicationViewModel y)
        {
            return x is not null &&
                   y is not null && x.BookId == y.BookId;
        }


        public int GetHashCode(PublicationViewModel obj)
        {
            if (obj == null)
                return 0;

            return obj.ToString().GetHashCode();
        }

    }

    /// <summary>
    ///   This class is responsible to bind the data to the view.
    ///   From the viewmodel  view will get the data to show. (1)
    ///   If the user does any action that will be handle by the View model and do the necessary
    ///   action.(2)
    /// </summary>
    public class UpdatePageViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        private List<PublicationViewModel> publications;
        private ObservableCollection<PublicationViewModel> publicationsCollection;
        private string updateCount;
        private IEventAggregator eventAggregator;

        protected IEventAggregator EventAggregator
        {
            get
            {
                // Resolved from the container on first use and cached, so a view model built
                // without injection still works.
                return eventAggregator ?? (eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>());
            }
        }


        public List<PublicationViewModel> Publications
        {
            get { return publications; }
            set { SetProperty(ref publications, value); }
        }

        public ObservableCollection<PublicationViewModel> PublicationsCollection
        {
            get { return publicationsCollection; }
            set { SetProperty(ref publicationsCollection, value); }
        }

        public string UpdateCount
        {
            get { return updateCount; }
            set { SetProperty(ref updateCount, value); }
        }

        public DelegateCommand UpdateAllCommand { get; private set; }

        public UpdatePageViewModel()
        {
            UpdateAllCommand = new DelegateCommand(UpdateAllPublications);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The caller must pass the full list under this exact key; a missing key or a
            // different type leaves Publications null and the page empty.
            Publications = navigationContext.Parameters["allPublicationviewModel"] as List<PublicationViewModel>;
            // The Contains check stops a second navigation to this page from adding a duplicate
            // handler, which would refilter twice per download.
            if (!EventAggregator.GetEvent<DownloadedEvent>().Contains(DownloadedCompleted))
                EventAggregator.GetEvent<DownloadedEvent>().Subscribe(DownloadedCompleted);
            if (!EventAggregator.GetEvent<PublicationDeletedEvent>().Contains(PublicationDeleted))
                EventAggregator.GetEvent<PublicationDeletedEvent>().Subscribe(PublicationDeleted);
            if (Publications != null)
            {
                FilterUpdateAvailablePublications();
            }
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Unsubscribing here matters because KeepAlive is false, so a handler left in place
            // would keep a discarded page alive and refiltering.
            EventAggregator.GetEvent<DownloadedEvent>().Unsubscribe(DownloadedCompleted);
            EventAggregator.GetEvent<PublicationDeletedEvent>().Unsubscribe(PublicationDeleted);
        }

        private void FilterUpdateAvailablePublications()
        {

            // Only titles marked as having a newer version are listed; every other status is left
            // off the page.
            var filteredList = Publications.FindAll(c => c.PublicationStatus == PublicationStatusEnum.NEW_VERSION_AVAILABLE);

            if (filteredList != null && filteredList.Count > 0)
            {
                //Filter to remove the duplicate objects
                IEnumerable<PublicationViewModel> bookListnew = filteredList.Distinct(new PublicationUpdateViewModelEqualityComparer());
                // Distinct keeps the first item seen for each BookId, so the list order decides
                // which duplicate is shown.
                PublicationsCollection = new ObservableCollection<PublicationViewModel>(bookListnew);
                UpdateCount = string.Format("{0} Updates Available", PublicationsCollection.Count);
            }
            else
            {
                // With nothing to update the collection becomes null rather than empty, so
                // anything reading PublicationsCollection has to allow for null.
                PublicationsCollection = null;
                UpdateCount = string.Empty;
            }

        }

        private void DownloadedCompleted(object obj)
        {
            // Every finished download triggers a full refilter, so a title whose status has
            // changed drops off the list.
            FilterUpdateAvailablePublications();
        }

        /// <summary>
        /// A title deleted from its card leaves the list, so Update all does not install it again. The list handed
        /// over is the My loose-leafs page's own, so it is replaced rather than changed.
        /// </summary>
        private void PublicationDeleted(int bookId)
        {
            Publications = Publications.FindAll(p => p.BookId != bookId);
            FilterUpdateAvailablePublications();
        }

        private async void UpdateAllPublications()
        {
            // The connection is checked once before the loop, so a connection lost partway through
            // is not detected here.
            var isOnline = await IoCContainer.Instance.ResolveInterface<IConnectionMonitor>()
                                        .PingService(GlobalAccess.Instance.CurrentUserInfo.Country.CountryCode);

            if (isOnline)
            {
                // Downloads run one after another because each is awaited; titles that are already
                // downloading are skipped rather than started twice. With nothing to update the
                // collection is null and there is nothing to do.
                foreach (var publication in PublicationsCollection ?? Enumerable.Empty<PublicationViewModel>())
                {
                    if (!publication.IsDownloading)
                    {
                        await publication.Download(true, isAutoUpdate: true);
                    }
                }
            }
            else
            {
                ServiceFactory.GetService<INotificationService>().Info(Resources.MissingConnectionMsg,
                        Resources.MissingConnectionHeader);
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// False means the region drops this page on navigation away, and the next visit builds it
        /// again from the passed parameters.
        /// </summary>
        public bool KeepAlive => false;
    }
}
