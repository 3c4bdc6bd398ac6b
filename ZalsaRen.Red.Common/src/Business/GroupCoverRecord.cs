using SQLite;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// A row of the GroupCovers table: the cover of a group in a country, as the service last sent it.
    /// </summary>
    [Table("GroupCovers")]
    internal class GroupCoverRecord
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        /// <summary>The country code.</summary>
        public string ServiceCode { get; set; }

        public int GroupId { get; set; }

        public string PrimaryColor { get; set; }

        public string SecondaryColor { get; set; }

        public string FontColor { get; set; }

        public string ImageBase64String { get; set; }

        public string GroupName { get; set; }

        /// <summary>Position of the group in the service's list.</summary>
        public int SortOrder { get; set; }

        /// <summary>When the cover was last synced, round-trip format.</summary>
        public string LSST { get; set; }
    }
}
