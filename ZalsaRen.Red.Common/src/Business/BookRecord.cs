using System;
using SQLite;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// A row of the DLBook table: one per title an account (email and country) holds and group the title is in, so a
    /// title in two groups has two rows. Columns the migration added read as null on older rows.
    /// </summary>
    [Table("DLBook")]
    internal class BookRecord
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public int BookId { get; set; }

        public string Email { get; set; }

        /// <summary>The account's country code.</summary>
        public string ServiceCode { get; set; }

        public string Name { get; set; }

        public string Author { get; set; }

        public string DpsiCode { get; set; }

        /// <summary>The version the service offers.</summary>
        public int CurrentVersion { get; set; }

        /// <summary>The version installed here; 0 when none is.</summary>
        public int LocalVersion { get; set; }

        /// <summary>A <see cref="BusinessModel.PublicationStatusEnum"/> value.</summary>
        public int Status { get; set; }

        public bool IsLoan { get; set; }

        public int DaysRemaining { get; set; }

        public long Size { get; set; }

        public long LocalSize { get; set; }

        public DateTime? LastUpdatedDate { get; set; }

        public DateTime? InstalledDate { get; set; }

        public DateTime? CurrencyDate { get; set; }

        public int UpdateCount { get; set; }

        public string PracticeArea { get; set; }

        public string SubCategory { get; set; }

        public string Description { get; set; }

        public string ColorPrimary { get; set; }

        public string ColorSecondary { get; set; }

        public string FontColor { get; set; }

        public bool IsFTC { get; set; }

        public bool IsCTTitle { get; set; }

        public string CTSummary { get; set; }

        public string HVDateIndicator { get; set; }

        public bool IsAdditionalTitle { get; set; }

        /// <summary>The guide card names as a JSON array.</summary>
        public string AddedGuideCard { get; set; }

        /// <summary>The guide card names as a JSON array.</summary>
        public string DeletedGuideCard { get; set; }

        /// <summary>The guide card names as a JSON array.</summary>
        public string UpdatedGuideCard { get; set; }

        /// <summary>Position in the list when group mode is off.</summary>
        public int? SortOrder { get; set; }

        public string ImageBase64String { get; set; }

        public DateTime? LastImageSyncTime { get; set; }

        public string HVSummary { get; set; }

        /// <summary>0 for an ungrouped title.</summary>
        public int? GroupID { get; set; }

        public string GroupName { get; set; }

        /// <summary>A <see cref="BusinessModel.GroupType"/> value.</summary>
        public int? GroupType { get; set; }

        /// <summary>Position inside the group.</summary>
        public int? GroupInnerOrder { get; set; }

        /// <summary>Position of the title's group, or of the ungrouped title, in the list when group mode is on.</summary>
        public int? GroupOrder { get; set; }
    }
}
