using System;

namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A recently read document.
    /// </summary>
    public class RecentHistoryItem
    {
        /// <summary>The title id.</summary>
        public int BookId { get; set; }

        /// <summary>The document id.</summary>
        public string DOCID { get; set; }

        /// <summary>The title name when the document was read.</summary>
        public string BookTitle { get; set; }

        /// <summary>The TOC entry title of the document.</summary>
        public string TOCTitle { get; set; }

        /// <summary>The line a history list shows: "title name &gt; TOC title", or the TOC title alone.</summary>
        public string Title
        {
            get { return string.IsNullOrEmpty(BookTitle) ? TOCTitle : BookTitle + " > " + TOCTitle; }
        }

        /// <summary>When the document was last opened, in UTC.</summary>
        public DateTime VisitedTime { get; set; }
    }
}
