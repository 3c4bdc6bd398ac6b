namespace ZalsaRen.Red.WPF.Module.Infrastructure
{
    /// <summary>
    /// Contain all view name
    /// </summary>
   public class ViewNames
    {
        /// <summary>
        /// Content View's name
        /// </summary>
        public const string Content = "ContentPage";

        /// <summary>
        /// Login Page View's name
        /// </summary>
        public const string LoginPage = "LoginPage";
        /// <summary>
        /// MyPublication View's name
        /// </summary>
        public const string MyPublication = "MyPublication";

        /// <summary>
        /// Navigator Organiser View's name
        /// </summary>
        public const string NavigationOrganiser = "NavigationOrganiser";

        #region Header view
        /// <summary>
        /// Header Control View 
        /// </summary>
        public const string HeaderControlView = "HeaderControlView";
        #endregion

        #region right anntation
        /// <summary>
        /// anntation Page
        /// </summary>
        public const string AnnotationsPage = "AnnotationsPage";

        #endregion

        /// <summary>
        /// ViewtourLogin Page
        /// </summary>
        public const string ViewtourLogin = "ViewtourLoginPage";


        /// <summary>
        /// Publication Info Page
        /// </summary>
        public const string PublicaitonInfoPage = "PublicaitonInfoPage";

        /// <summary>
        /// Publication Management Page
        /// </summary>
        public const string PublicationManagement = "PublicationManagement";

        /// <summary>
        /// Update page for all publication
        /// </summary>
        public const string UpdateAllPage = "UpdatePage";
    }
}
