namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The kind of device the app runs on.
    /// </summary>
    public enum DeviceTypeEnum
    {
        /// <summary>A Windows computer.</summary>
        Window
    }
}
