namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// An entry of a title's index.json, in the shape of the reader's index menu item, with the
    /// TOC id of its document.
    /// </summary>
    public class IndexEntry
    {
        /// <summary>The index key as given in the file (for example its letter).</summary>
        public string Index { get; set; }

        /// <summary>The term shown.</summary>
        public string Title { get; set; }

        /// <summary>The HTML file of the document the term points to.</summary>
        public string FileName { get; set; }

        /// <summary>Whether the entry is a heading rather than a term.</summary>
        public bool IsHeader { get; set; }

        /// <summary>The TOC id of the entry whose file is <see cref="FileName"/>; 0 when none.</summary>
        public int TocId { get; set; }
    }
}
