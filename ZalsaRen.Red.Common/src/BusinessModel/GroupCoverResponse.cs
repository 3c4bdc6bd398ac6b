namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The cover of a group of titles.
    /// </summary>
    public class GroupCoverResponse
    {
        /// <summary>The group name.</summary>
        public string GroupName { get; set; }

        /// <summary>The cover image as base64, or null.</summary>
        public string ImageBase64String { get; set; }

        /// <summary>Primary colour.</summary>
        public string ColorPrimary { get; set; }

        /// <summary>Secondary colour.</summary>
        public string ColorSecondary { get; set; }

        /// <summary>Font colour.</summary>
        public string FontColor { get; set; }
    }
}
