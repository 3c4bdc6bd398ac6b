using SQLite;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// A row of the GroupMapping table: a title in a group, as the service last listed it for an account.
    /// </summary>
    [Table("GroupMapping")]
    internal class GroupMappingRecord
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int GroupID { get; set; }

        public int BookID { get; set; }

        public string Email { get; set; }

        /// <summary>The account's country code.</summary>
        public string ServiceCode { get; set; }

        /// <summary>Position of the title in the group in the service's list.</summary>
        public int SortOrder { get; set; }

        /// <summary>A <see cref="BusinessModel.GroupType"/> value.</summary>
        public int GroupType { get; set; }
    }
}
