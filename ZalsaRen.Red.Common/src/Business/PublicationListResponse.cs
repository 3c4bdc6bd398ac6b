using System.Collections.Generic;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The service's answer to "publications": the account's titles in the service's order, each with its group (group
    /// id 0 when ungrouped), and the groups with their covers.
    /// </summary>
    internal class PublicationListResponse
    {
        public List<Publication> Titles { get; set; } = new List<Publication>();

        public List<ServiceGroup> Groups { get; set; } = new List<ServiceGroup>();

        /// <summary>
        /// A group as the service sends it.
        /// </summary>
        internal class ServiceGroup : GroupCoverResponse
        {
            public int GroupID { get; set; }

            public GroupType GroupType { get; set; }
        }
    }
}
