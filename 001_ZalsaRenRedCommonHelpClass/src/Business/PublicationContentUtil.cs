using System;
using System.Collections.Generic;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The content of downloaded titles.
    /// </summary>
    public class PublicationContentUtil : AppServiceBase<PublicationContentUtil>
    {
        /// <summary>
        /// The most recently read documents, at most count of them; never null.
        /// </summary>
        public List<RecentHistoryItem> GetRecentHistory(int count, bool a = false, bool b = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The TOC id of a document of a title.
        /// </summary>
        public int GetTOCIDByDocId(int bookId, string docId)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The absolute path of the local stylesheet of a title, or empty when it has none.
        /// </summary>
        public string GetLocalCssFilename(int bookId)
        {
            throw new NotImplementedException();
        }
    }
}
