namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The result of downloading a title.
    /// </summary>
    public class DownloadResult
    {
        /// <summary>The outcome.</summary>
        public DownLoadEnum DownloadStatus { get; set; }

        /// <summary>The title as updated by the download.</summary>
        public Publication Publication { get; set; }
    }
}
