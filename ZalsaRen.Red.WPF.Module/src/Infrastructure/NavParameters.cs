namespace ZalsaRen.Red.WPF.Module.Infrastructure
{
   /// <summary>
   /// Keys for values passed between views during navigation; sender and receiver must use the same
   /// string.
   /// </summary>
   public class NavParameters
    {
        /// <summary>
        /// publication view model 
        /// </summary>
        public const string PublicationviewModel = "publicationviewModel";
        /// <summary>
        /// Navigation record
        /// </summary>
        public const string NavigationRecord = "navigationRecord";
        /// <summary>
        /// publication Info Pageview Model
        /// </summary>
        public const string PublicationInfoPageViewModel = "publicationInfoPageViewModel";
        /// <summary>
        /// customerSupportEmail
        /// </summary>
        public const string CustomerSupportEmail = "customerSupportEmail";

        /// <summary>
        /// customerSupportTEL
        /// </summary>
        public const string CustomerSupportTEL = "customerSupportTEL";

        /// <summary>
        /// Navigate From
        /// </summary>
        public const string ShowInfoNavigateFrom = "showInfoNavigateFrom";

        
        /// <summary>
        /// Key for the view model of the whole publication list, kept apart from the
        /// single-publication key.
        /// </summary>
        public const string AllPublicationviewModel = "allPublicationviewModel";

        /// <summary>
        /// login Page view Model
        /// </summary>
        public const string loginPageViewModel = "loginPageViewModel";
    }
}
