namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The kind of network connection.
    /// </summary>
    public enum NetworkTypeEnum
    {
        /// <summary>A wired or wireless local network.</summary>
        LAN
    }
}
