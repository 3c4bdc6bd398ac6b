using SQLite;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// A row of the RecentHistory table; VisitedTime is UTC ticks.
    /// </summary>
    [Table("RecentHistory")]
    internal class RecentHistoryRow
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }
        public string Email { get; set; }
        public int BookId { get; set; }
        public string DocId { get; set; }
        public string BookTitle { get; set; }
        public string TOCTitle { get; set; }
        public long VisitedTime { get; set; }
    }
}
