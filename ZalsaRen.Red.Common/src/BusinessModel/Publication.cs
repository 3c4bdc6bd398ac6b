using System;
using System.Collections.Generic;

namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A title the account holds, as shown in the list and details pages.
    /// </summary>
    public class Publication
    {
        /// <summary>The title id.</summary>
        public int BookId { get; set; }

        /// <summary>The title name.</summary>
        public string Name { get; set; }

        /// <summary>The author.</summary>
        public string Author { get; set; }

        /// <summary>The country code of the account holding it.</summary>
        public string CountryCode { get; set; }

        /// <summary>Cover primary colour.</summary>
        public string ColorPrimary { get; set; }

        /// <summary>Cover secondary colour.</summary>
        public string ColorSecondary { get; set; }

        /// <summary>Cover font colour.</summary>
        public string FontColor { get; set; }

        /// <summary>True for a loan, false for a subscription.</summary>
        public bool IsLoan { get; set; }

        /// <summary>Package size in bytes.</summary>
        public long Size { get; set; }

        /// <summary>Loan days left; negative when the loan has expired.</summary>
        public int DaysRemaining { get; set; }

        /// <summary>When the title was last updated by the publisher.</summary>
        public DateTime? LastUpdatedDate { get; set; }

        /// <summary>Number of updates not yet installed.</summary>
        public int UpdateCount { get; set; }

        /// <summary>The state on this device.</summary>
        public PublicationStatusEnum PublicationStatus { get; set; }

        /// <summary>The latest version of the title.</summary>
        public int CurrentVersion { get; set; }

        /// <summary>When it was installed here.</summary>
        public DateTime? InstalledDate { get; set; }

        /// <summary>The date the content is current to.</summary>
        public DateTime? CurrencyDate { get; set; }

        /// <summary>Practice area.</summary>
        public string PracticeArea { get; set; }

        /// <summary>Sub-category.</summary>
        public string SubCategory { get; set; }

        /// <summary>The DPSI code; never null.</summary>
        public string DpsiCode { get; set; } = string.Empty;

        /// <summary>Guide cards added by the latest update.</summary>
        public List<GuideCard> AddedGuideCard { get; set; }

        /// <summary>Guide cards deleted by the latest update.</summary>
        public List<GuideCard> DeletedGuideCard { get; set; }

        /// <summary>Guide cards changed by the latest update.</summary>
        public List<GuideCard> UpdatedGuideCard { get; set; }

        /// <summary>Description.</summary>
        public string Description { get; set; }

        /// <summary>Bytes used on this device.</summary>
        public long LocalSize { get; set; }

        /// <summary>Whether the title is FTC.</summary>
        public bool IsFTC { get; set; }

        /// <summary>Whether the title is a CT title.</summary>
        public bool IsCTTitle { get; set; }

        /// <summary>CT summary.</summary>
        public string CTSummary { get; set; }

        /// <summary>HV summary; may be null.</summary>
        public string HVSummary { get; set; }

        /// <summary>Date text removed from the name when shown.</summary>
        public string HVDateIndicator { get; set; }

        /// <summary>The group it belongs to; never null, GroupID 0 when ungrouped.</summary>
        public PublicationGroupInfo Group { get; set; } = new PublicationGroupInfo();

        /// <summary>The cover image as base64, or null.</summary>
        public string ImageBase64String { get; set; }

        /// <summary>Whether it is an additional title of a standard one.</summary>
        public bool IsAdditionalTitle { get; set; }
    }
}
