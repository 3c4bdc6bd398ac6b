namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// Names of settings read through SettingsUtil.GetSettingValueBySettingName.
    /// </summary>
    public enum SettingsEnum
    {
        /// <summary>The version of the app this install was upgraded from.</summary>
        AppPreviewVersion
    }
}
