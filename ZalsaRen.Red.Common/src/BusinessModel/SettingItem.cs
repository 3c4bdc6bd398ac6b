namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A stored setting value.
    /// </summary>
    public class SettingItem
    {
        /// <summary>The value, or null when not stored.</summary>
        public string Value { get; set; }
    }
}
