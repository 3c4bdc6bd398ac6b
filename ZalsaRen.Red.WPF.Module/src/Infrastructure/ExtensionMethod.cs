/*
 * Formats a DateTime with the "DateFormat" pattern from the module's resource strings, using
 * invariant culture so names and separators do not follow the user's locale.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure
{
    using System;
    using System.Globalization;
    using ZalsaRen.Red.WPF.Module.Properties;

    public static class ExtensionMethod
    {
        /// <summary>
        /// datetime to string
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public static string ToCustomString(this DateTime datetime)
        {
            return datetime .ToString(
                Resources.ResourceManager.GetString("DateFormat"),
                DateTimeFormatInfo.InvariantInfo);
        }
    }
}
