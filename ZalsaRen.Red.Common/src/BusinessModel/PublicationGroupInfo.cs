namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The group a title belongs to.
    /// </summary>
    public class PublicationGroupInfo
    {
        /// <summary>The group id; 0 for an ungrouped title.</summary>
        public int GroupID { get; set; }

        /// <summary>The group name.</summary>
        public string GroupName { get; set; }
    }
}
