using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The titles of the account: lists, groups, order, download and delete.
    /// </summary>
    public class PublicationUtil : AppServiceBase<PublicationUtil>
    {
        /// <summary>
        /// Raised when the recent history changes.
        /// </summary>
        public event Action RecenthistoryChanged;

        /// <summary>
        /// Deletes a title from this device.
        /// </summary>
        public void DeletePublicationByUser(int bookId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The stored titles; a title in several groups appears once per group.
        /// </summary>
        public List<Publication> GetPublicationOffline()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Groups the given titles in display order.
        /// </summary>
        public List<PublicationGroup> BuildPublicationGroup(List<Publication> books)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The stored groups in display order; each ungrouped title is its own entry with GroupID 0.
        /// </summary>
        public List<PublicationGroup> GetPublicationGroupOffline()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Refreshes the titles and groups from the service.
        /// </summary>
        public Task<OnlinePublicationGroupResult> GetPublicationGroupOnline()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Saves the flat display order.
        /// </summary>
        public void OrganiseDlsOrder(List<int> bookIds)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Saves the order of the titles inside one group.
        /// </summary>
        public void ReorderInternalPublicationOfGroup(List<int> bookIds, int groupId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Saves the order of groups and ungrouped titles.
        /// </summary>
        public void ReorderPublicationGroup(List<PublicationGroupInput> order)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Downloads and installs a title, reporting (percent, bytes received).
        /// </summary>
        public Task<DownloadResult> DownloadPublicationByBookId(int bookId, CancellationToken token, Action<int, long> progress, bool checkLimitation)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes every title of a group from this device.
        /// </summary>
        public void DeletePublicationGroup(int groupId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Whether two titles belong to the same group.
        /// </summary>
        public bool IsInSameGroup(int bookId, int otherBookId, string email)
        {
            throw new NotImplementedException();
        }
    }
}
