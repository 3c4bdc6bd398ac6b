namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The outcome of downloading a title.
    /// </summary>
    public enum DownLoadEnum
    {
        /// <summary>Downloaded and installed.</summary>
        Succeed,
        /// <summary>The package could not be installed.</summary>
        Failed,
        /// <summary>The service could not be reached.</summary>
        Network_Failed,
        /// <summary>Cancelled by the user.</summary>
        Canceled,
        /// <summary>The title would pass the device limit.</summary>
        OverLimit
    }
}
