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
    }
}
