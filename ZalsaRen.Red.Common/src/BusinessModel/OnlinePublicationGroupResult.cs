using System.Collections.Generic;

namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The result of refreshing the list of titles from the service.
    /// </summary>
    public class OnlinePublicationGroupResult
    {
        /// <summary>The request outcome.</summary>
        public RequestStatusEnum RequestStatus { get; set; }

        /// <summary>The groups in display order.</summary>
        public List<PublicationGroup> PublicationViewModels { get; set; }
    }
}
