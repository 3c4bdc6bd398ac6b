using System;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// Keeps the session and annotations in step with the service.
    /// </summary>
    public class SyncUtil : AppServiceBase<SyncUtil>
    {
        /// <summary>
        /// Starts a token refresh and sync in the background and returns at once.
        /// </summary>
        public void RequestSyncAction()
        {
            throw new NotImplementedException();
        }
    }
}
