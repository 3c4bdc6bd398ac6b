using System.Collections.Generic;

namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A group of titles in display order; an ungrouped title is its own entry with GroupID 0.
    /// </summary>
    public class PublicationGroup
    {
        /// <summary>The group id; 0 for an ungrouped title.</summary>
        public int GroupID { get; set; }

        /// <summary>The kind of group.</summary>
        public GroupType GroupType { get; set; }

        /// <summary>The group cover, or null.</summary>
        public GroupCoverResponse GroupCover { get; set; }

        /// <summary>The titles in display order.</summary>
        public List<Publication> SortedPublications { get; set; } = new List<Publication>();

        /// <summary>The same titles as <see cref="SortedPublications"/>.</summary>
        public IEnumerable<Publication> Publications => SortedPublications;
    }
}
