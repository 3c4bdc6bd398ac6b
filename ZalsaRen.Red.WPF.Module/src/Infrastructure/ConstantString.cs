/*
 * String constants shared across the module: product names, notification type labels, HTML comment
 * markers for text substitution, a date-time format, application folder names, navigation source
 * tags and file names.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure
{
    public class ConstantString
    {
        public const string APP_EVENT_NAME = "Lexisred";

        public const string UNHANDLED_EXCEPTION_WARNING = "An error has occurred in the LN Red App. For help please contact customer support";

        public const string NOTIFYTYPE_ERROR = "Error";

        public const string NOTIFYTYPE_INFO = "Info";

        public const string NOTIFYTYPE_CONFIRM = "Confirm";

        public const string OLD_PRODUCT_NAME = "ZalsaRen Red";

        public const string PRODUCT_NAME = "Telbeno Red";

        /// <summary>
        /// The placeholders are HTML comments, so any left unreplaced stay invisible in rendered
        /// HTML.
        /// </summary>
        public const string SYNCTIME_PLACEHOLDER = "<!--#SyncTime#-->";

        public const string VersionInfo_PLACEHOLDER = "<!--#VersionInformation#-->";

        public const string SPACE_CHARACTER = "&nbsp;";

        public const string BASE_DIRECTORY_PLACEHOLDER = "<!--#ZalsaRen.Red.WPF.BaseDirectory#-->";

        /// <summary>
        /// Gives a 12-hour time with an AM/PM designator, then the day, the abbreviated month name
        /// and the four-digit year. The month name and designator depend on the formatting culture.
        /// </summary>
        public const string DATETIME_Format = "hh:mmtt, dd MMM yyyy";

        /// <summary>
        /// This matches the folder name that FileDirectory.GetAppRootPath builds under local
        /// application data. The two are separate literals, so changing one does not change the
        /// other.
        /// </summary>
        public const string APP_DIRECTORY = "Telbeno Red 3.0";

        public const string APP_DIRECTORY_DEBUG = "Telbeno Red DEBUG 3.0";

        public const string APP_DIRECTORY_TESTING = "Telbeno Red TESTING 3.0";

        public const string APP_DIRECTORY_PREVIEW = "Telbeno Red PREVIEW 3.0";

        public const string Info_NavigateFrom_ContentPage = "ContentPage";

        public const string Info_NavigateFrom_PublicationPage = "PublicationPage";

        public const string LocalDataFolder = "LocalData";

        public const string TemplePDFFileName = "RedTempleForPrint.pdf";

        public const string pdf = ".pdf";

        public const string AutoUpdateXml = "UserAutoUpdateSetting.xml";
    }
}
