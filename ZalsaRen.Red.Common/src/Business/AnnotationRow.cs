/*
 * Maps one annotation to a row of a SQLite table through sqlite-net attributes; AnnotationCode is
 * the primary key, so each code names at most one row. The highlighted range is kept as a start
 * and an end, each given as a document id, an XPath and an offset.
 */
using SQLite;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// A row of the Annotation table. Tag ids are stored comma-separated; UpdatedTime is UTC ticks.
    /// </summary>
    [Table("Annotation")]
    internal class AnnotationRow
    {
        [PrimaryKey]
        public string AnnotationCode { get; set; }
        public string Email { get; set; }
        public int BookId { get; set; }
        public int TocId { get; set; }
        public int Type { get; set; }
        public int Status { get; set; }
        public string HighlightText { get; set; }
        public string NoteText { get; set; }
        public string CategoryTagIDs { get; set; }
        public string BookTitle { get; set; }
        public string GuideCardName { get; set; }
        public string TOCTitle { get; set; }
        public string StartDocId { get; set; }
        public string StartXpath { get; set; }
        public int StartOffset { get; set; }
        public string EndDocId { get; set; }
        public string EndXpath { get; set; }
        public int EndOffset { get; set; }
        public long UpdatedTime { get; set; }
    }
}
