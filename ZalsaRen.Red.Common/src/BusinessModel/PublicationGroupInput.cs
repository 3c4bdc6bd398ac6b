using System.Collections.Generic;

namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// One entry of a saved display order: a group, or a single ungrouped title with group id 0.
    /// </summary>
    public class PublicationGroupInput
    {
        /// <summary>
        /// Keeps the given list itself, so titles added to it later are part of the entry.
        /// </summary>
        public PublicationGroupInput(List<int> sortedBookIds, int groupId)
        {
            SortedBookIDs = sortedBookIds;
            GroupID = groupId;
        }

        /// <summary>The title ids in display order.</summary>
        public List<int> SortedBookIDs { get; }

        /// <summary>The group id; 0 for an ungrouped title.</summary>
        public int GroupID { get; }
    }
}
