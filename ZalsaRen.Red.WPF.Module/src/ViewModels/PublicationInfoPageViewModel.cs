namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    using Microsoft.Practices.Prism.Mvvm;
    using Microsoft.Practices.Prism.Regions;

    /// <summary>
    /// PublicationInfoPageViewMode
    /// </summary>
    public class PublicationInfoPageViewModel : BindableBase, INavigationAware, IRegionMemberLifetime
    {
        #region Private Variables

        /// <summary>
        /// The publication
        /// </summary>
        private PublicationViewModel publication;

        /// <summary>
        /// The customer support email
        /// </summary>
        private string customerSupportEmail;

        /// <summary>
        /// The customer support tel
        /// </summary>
        private string customerSupportTEL;

        #endregion

        #region Public Variables

        /// <summary>
        /// Gets or sets the NavigateFrom
        /// </summary>
        public string NavigateFrom { get; set; }

        /// <summary>
        /// Gets or sets the Publication
        /// </summary>
        public PublicationViewModel Publication
        {
            get { return publication; }
            set { SetProperty(ref publication, value); }
        }

        /// <summary>
        /// Gets or sets the CustomerSupportEmail
        /// </summary>
        public string CustomerSupportEmail
        {
            get { return customerSupportEmail; }
            set { SetProperty(ref customerSupportEmail, value); }
        }

        /// <summary>
        /// Gets or sets the CustomerSupportTEL
        /// </summary>
        public string CustomerSupportTEL
        {
            get { return customerSupportTEL; }
            set { SetProperty(ref customerSupportTEL, value); }
        }

        #endregion

        /// <summary>
        /// Is the navigation target.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        /// <returns>Returns the result.</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse an existing instance for every navigation request to
            // this view.
            return true;
        }

        /// <summary>
        /// Called on Navigated from the specified navigation context.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            return;
        }

        /// <summary>
        /// Called on Navigated to the specified navigation context.
        /// </summary>
        /// <param name="navigationContext">The navigation context.</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // ToString throws if any of these string parameters is missing, so the caller must
            // supply all three keys.
            NavigateFrom = navigationContext.Parameters["showInfoNavigateFrom"].ToString();
            // The "as" cast leaves Publication null instead of throwing when the parameter is
            // absent or of another type.
            Publication = navigationContext.Parameters["publicationviewModel"] as PublicationViewModel;
            CustomerSupportEmail = navigationContext.Parameters["customerSupportEmail"].ToString();
            CustomerSupportTEL = navigationContext.Parameters["customerSupportTEL"].ToString();
        }


        /// <summary>
        /// Gets a value indicating whether [keep alive].
        /// </summary>
        /// <value><c>true</c> if [keep alive]; otherwise, <c>false</c>.</value>
        public bool KeepAlive
        {
            get
            {
                // False makes Prism drop this view from the region when navigating away, so each
                // visit builds a new page state.
                return false;
            }
        }
    }
}
