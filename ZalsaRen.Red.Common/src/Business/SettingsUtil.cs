using System;
using System.Globalization;
using Newtonsoft.Json;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Services;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The app's settings, kept in the Settings(name, value) table.
    /// </summary>
    public class SettingsUtil : AppServiceBase<SettingsUtil>
    {
        private const string FontSizeName = "FontSize";
        private const string GroupModeName = "GroupMode";
        private const string ProxyName = "Proxy";
        private const string LastSyncedTimeName = "LastSyncedTime";

        /// <summary>The font size index used until one is saved.</summary>
        private const int DefaultFontSize = 1;

        /// <summary>The number of font sizes; indexes run from 0 to this minus one.</summary>
        private const int FontSizeCount = 4;

        private const string ZalsaRenInfo =
            "<html><head>{0}</head><body><h2>About ZalsaRen</h2>" +
            "<p>ZalsaRen publishes loose-leaf services on law and practice, kept up to date by regular releases.</p>" +
            "</body></html>";

        private const string ZalsaRenRedInfo =
            "<html><head>{0}</head><body><h2>ZalsaRen Red</h2>" +
            "<p>ZalsaRen Red lets you read your loose-leaf services offline and keep highlights, notes and tags.</p>" +
            "<ul><li>Version <!--#VersionInformation#--></li><li><!--#SyncTime#--></li></ul>" +
            "</body></html>";

        /// <summary>
        /// The stored value of a setting; Value is null when it is not stored.
        /// </summary>
        public SettingItem GetSettingValueBySettingName(SettingsEnum name)
        {
            return new SettingItem { Value = Read(name.ToString()) };
        }

        /// <summary>
        /// The font size index, 0 to 3.
        /// </summary>
        public int GetFontSize()
        {
            int size;
            var value = Read(FontSizeName);
            if (int.TryParse(value, out size) && size >= 0 && size < FontSizeCount)
            {
                return size;
            }
            return DefaultFontSize;
        }

        /// <summary>
        /// Saves the font size index; it must be 0 to 3.
        /// </summary>
        public void SaveFontSize(int fontId)
        {
            if (fontId < 0 || fontId >= FontSizeCount)
            {
                throw new ArgumentOutOfRangeException(nameof(fontId));
            }
            Write(FontSizeName, fontId.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Whether titles are shown in their groups; on until it is switched off.
        /// </summary>
        public bool GetGroupMode()
        {
            return Read(GroupModeName) != bool.FalseString;
        }

        /// <summary>
        /// Switches group mode on.
        /// </summary>
        public void OpenGroup()
        {
            Write(GroupModeName, bool.TrueString);
        }

        /// <summary>
        /// Switches group mode off.
        /// </summary>
        public void CloseGroup()
        {
            Write(GroupModeName, bool.FalseString);
        }

        /// <summary>
        /// The saved proxy, or null when none is saved.
        /// </summary>
        public ClientProxy GetProxyInfo()
        {
            var value = Read(ProxyName);
            return value == null ? null : JsonConvert.DeserializeObject<ClientProxy>(value);
        }

        /// <summary>
        /// Saves the proxy.
        /// </summary>
        public void SaveProxy(ClientProxy proxy)
        {
            Write(ProxyName, JsonConvert.SerializeObject(proxy));
        }

        /// <summary>
        /// The terms and conditions HTML of a country; empty for an unknown country.
        /// </summary>
        public string GetTermsAndConditionsByCountryCode(string countryCode)
        {
            return ConfigurationService.FindCountry(countryCode)?.TermsAndConditions ?? string.Empty;
        }

        /// <summary>
        /// The "about the publisher" HTML with the given style block in its head.
        /// </summary>
        public string GetZalsaRenInfo(string appendStyle)
        {
            return string.Format(ZalsaRenInfo, appendStyle);
        }

        /// <summary>
        /// The "about the app" HTML with the given style block in its head. It holds the
        /// placeholders &lt;!--#SyncTime#--&gt; and &lt;!--#VersionInformation#--&gt;.
        /// </summary>
        public string GetZalsaRenRedInfo(string appendStyle)
        {
            return string.Format(ZalsaRenRedInfo, appendStyle);
        }

        /// <summary>
        /// The last sync time in local time as "yyyy-MM-dd HH:mm"; empty when never synced.
        /// </summary>
        public string GetLastSyncedTime()
        {
            DateTime time;
            var value = Read(LastSyncedTimeName);
            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out time))
            {
                return string.Empty;
            }
            return time.ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Records the time of a finished sync.
        /// </summary>
        public void SaveLastSyncedTime(DateTime time)
        {
            Write(LastSyncedTimeName, time.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));
        }

        private static string Read(string name)
        {
            return GlobalAccess.Instance.Connection.ExecuteScalar<string>("SELECT value FROM Settings WHERE name = ?", name);
        }

        private static void Write(string name, string value)
        {
            GlobalAccess.Instance.Connection.Execute("INSERT OR REPLACE INTO Settings (name, value) VALUES (?, ?)", name, value);
        }
    }
}
