/*
 * Drives a Prism login screen that switches between three panels on one view: sign-in, password
 * reset and a forced change-password popup. It also hosts a proxy-settings dialog that binds to
 * this same instance. Credentials, country, and saved or remembered data flow through LoginUtil,
 * which returns status enums that each command maps to notifications and the Invalid* flags the
 * view shows. Editing a field clears the matching error flags, and choosing a country reloads any
 * remembered password for the current email. After a successful login or password change,
 * GotoMainPage navigates the main and top regions away from this page.
 */
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Services;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Notification;
using ZalsaRen.Red.WPF.Module.Views.Settings;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    /// <summary>
    /// Each property is stored through BindableBase.SetProperty, which raises PropertyChanged only
    /// when the value actually changes. Statements after SetProperty in a setter, such as
    /// ClearError, still run on every assignment.
    /// </summary>
    public class LoginPageViewModel : BindableBase, IRegionMemberLifetime
    {
        private bool loadingData;
        private IRegionManager regionManager;
        private List<Country> countryList;
        private bool isLogin;
        private string password;
        private string email;
        private string selectedCountry;
        private bool invalidEmail;
        private bool invalidPassword;
        private bool noCountry;
        private bool isRemmberPassword;
        private bool isLoginInternetMessageShow;

        /// <summary>
        /// isLogin and isResetPassword are always set to opposite values by GotoResetPassword and
        /// BackToLogin, so exactly one of those panels is active after either call.
        /// </summary>
        private bool isResetPassword;
        private bool showChangePasswordPopup;
        private string newPassword;
        private string passwordConfirm;
        private string errorMsgForChangePwd;
        private bool proxyEable;
        private bool invalidHost;
        private string hostAddress;
        private bool invalidPort;
        private int? portNum;
        private bool invalidUserName;
        private string proxyUserName;
        private bool invalidProxyPassword;
        private string proxyPassword;
        private bool poxyInvalid;
        /// <summary>
        /// Set only by SetProxy; SaveProxy and CancelProxy close this window, so they assume
        /// SetProxy has already opened it.
        /// </summary>
        private ProxySetting proxyWindow;
        public LoginPageViewModel(IRegionManager regionManager)
        {
            this.regionManager = regionManager;
            // At this point Email is still null, so the CheckAccountPassword call made by the
            // setter returns without doing anything.
            SelectedCountry = string.Empty;
            IsLogin = true;
            IsResetPassword = false;
            SignInCommand = DelegateCommand.FromAsyncHandler(SignIn);
            // The country map must be loaded before the else branch below, which reads its first
            // entry.
            CountryList = ConfigurationService.GetAllCountryMap();
            ResetPasswordCommand = new DelegateCommand(GotoResetPassword);
            CancelResetPasswordCommand = new DelegateCommand(BackToLogin);
            SendPassowrdReminderCommand = DelegateCommand.FromAsyncHandler(SendPassowrdReminder);
            CancelChangePasswordCommand = new DelegateCommand(CancelChangePassword);
            SendChangePasswordCommand = DelegateCommand.FromAsyncHandler(ChangePassword);
            //-----------Proxy--------------------
            SetProxyCommand = new DelegateCommand(SetProxy);
            OpenProxyCommand = new DelegateCommand(SaveProxy);
            CancelProxyCommand = new DelegateCommand(CancelProxy);

          

            // Email is assigned before SelectedCountry so that the SelectedCountry setter can run
            // CheckAccountPassword with the restored email and fill in any remembered password.
            var lastUserInfo = LoginUtil.Instance.GetLastUserLoginInfo();
            if (lastUserInfo != null)
            {
                Email = lastUserInfo.Email;
                SelectedCountry = lastUserInfo.Country.CountryCode;
                IsLoginInternetMessageShow = false;
            }
            else
            {
                IsLoginInternetMessageShow = true;
                // With no previous user, the first country in the map is selected by default;
                // First() throws if the map is empty.
                SelectedCountry = CountryList.First().CountryCode;
            }
        }

        #region "Property"
        public List<Country> CountryList
        {
            get { return this.countryList; }
            set { SetProperty(ref countryList, value); }
        }
        public bool LoadingData
        {
            get { return this.loadingData; }
            set { SetProperty(ref loadingData, value); }
        }
        public string Email
        {
            get { return this.email; }
            set
            {
                SetProperty(ref email, value);
                // Any edit resets all three login error flags, so the red markers from a failed
                // sign-in disappear as soon as the user types.
                ClearError();
            }
        }

        public bool InvalidEmail
        {
            get { return this.invalidEmail; }
            set { SetProperty(ref invalidEmail, value); }
        }

        public string Password
        {
            get { return this.password; }
            set
            {
                SetProperty(ref password, value);
                ClearError();
            }
        }

        public bool InvalidPassword
        {
            get { return this.invalidPassword; }
            set { SetProperty(ref invalidPassword, value); }
        }

        public string SelectedCountry
        {
            get { return this.selectedCountry; }
            set
            {
                SetProperty(ref selectedCountry, value);
                ClearError();
                // Changing the country looks up remembered credentials for the current Email and
                // country pair. This can overwrite Password and IsRemmberPassword. Editing Email
                // alone does not trigger this lookup.
                CheckAccountPassword(Email);
            }
        }

        public bool NoCountry
        {
            get { return this.noCountry; }
            set { SetProperty(ref noCountry, value); }
        }

        public bool IsLogin
        {
            get { return this.isLogin; }
            set { SetProperty(ref isLogin, value); }
        }

        public bool IsRemmberPassword
        {
            get { return this.isRemmberPassword; }
            set { SetProperty(ref isRemmberPassword, value); }
        }

        public bool IsLoginInternetMessageShow
        {
            get { return this.isLoginInternetMessageShow; }
            set { SetProperty(ref isLoginInternetMessageShow, value); }
        }



        public bool IsResetPassword
        {
            get { return this.isResetPassword; }
            set { SetProperty(ref isResetPassword, value); }
        }

        public string NewPassword
        {
            get { return this.newPassword; }
            set { SetProperty(ref newPassword, value);
                // Typing in either new-password box, or opening or closing the popup, clears the
                // last change-password error message.
                ErrorMessageForChangePwd = null;
            }
        }
        public string PasswordConfirm
        {
            get { return this.passwordConfirm; }
            set {
                SetProperty(ref passwordConfirm, value);
                ErrorMessageForChangePwd = null;
            }
        }
        public bool ShowChangePasswordPopup
        {
            get { return showChangePasswordPopup; }
            set { SetProperty(ref showChangePasswordPopup, value);
                ErrorMessageForChangePwd = null;
            }
        }

        public string ErrorMessageForChangePwd
        {
            get { return errorMsgForChangePwd; }
            set { SetProperty(ref errorMsgForChangePwd, value); }
        }


        #endregion

        #region "Method"

        public DelegateCommand SignInCommand { get; private set; }
        public DelegateCommand ResetPasswordCommand { get; private set; }

        public DelegateCommand CancelResetPasswordCommand { get; private set; }

        public DelegateCommand SendPassowrdReminderCommand { get; private set; }


        public DelegateCommand CancelChangePasswordCommand { get; private set; }

        public DelegateCommand SendChangePasswordCommand { get; private set; }

        public DelegateCommand SetProxyCommand { get; private set; }

        public DelegateCommand OpenProxyCommand { get; private set; }

        public DelegateCommand CancelProxyCommand { get; private set; }

        #region Proxy

        public bool ProxyEable
        {
            get { return this.proxyEable; }
            set { SetProperty(ref proxyEable, value); }
        }
        public bool InvalidHost
        {
            get { return this.invalidHost; }
            set { SetProperty(ref invalidHost, value); }
        }

        public string HostAddress
        {
            get { return this.hostAddress; }
            set
            {
                SetProperty(ref hostAddress, value);
                ClearProxyError();
            }
        }

        public bool InvalidPort
        {
            get { return this.invalidPort; }
            set { SetProperty(ref invalidPort, value); }
        }

        public int? PortNum
        {
            get { return this.portNum; }
            set
            {
                SetProperty(ref portNum, value);
                ClearProxyError();
            }
        }

        public bool InvalidUserName
        {
            get { return this.invalidUserName; }
            set { SetProperty(ref invalidUserName, value); }
        }

        public string ProxyUserName
        {
            get { return this.proxyUserName; }
            set { SetProperty(ref proxyUserName, value);
                ClearProxyError();
            }
        }

        public bool InvalidProxyPassword
        {
            get { return this.invalidProxyPassword; }
            set { SetProperty(ref invalidProxyPassword, value); }
        }

        public string ProxyPassword
        {
            get { return this.proxyPassword; }
            set { SetProperty(ref proxyPassword, value);
                ClearProxyError();
            }
        }

        public bool PoxyInvalid
        {
            get { return this.poxyInvalid; }
            set { SetProperty(ref poxyInvalid, value); }
        }
        #endregion
        #endregion

        /// <summary>
        /// Shows the busy indicator while LoginUtil validates the email, password, country and
        /// remember-password choice. It then maps the returned status to either navigation or a
        /// notification plus error flags. Any status not listed in the switch leaves the page
        /// unchanged.
        /// </summary>
        private async Task SignIn()
        {
            LoadingData = true;
            LoginStatusEnum loginResult = await LoginUtil.Instance.ValidateUserLogin(Email, Password, SelectedCountry, isRemmberPassword, "");
            LoadingData = false;
            switch (loginResult)
            {
                case LoginStatusEnum.Success:
                    // A successful login for an account flagged NeedChangePassword stays on this
                    // page and opens the change-password popup. GotoMainPage runs later from
                    // ChangePassword.
                    if (GlobalAccess.Instance.CurrentUserInfo.NeedChangePassword)
                    {
                        ShowChangePasswordPopup = true;
                        // Clearing both fields also clears ErrorMessageForChangePwd through their
                        // setters, so the popup opens with empty inputs and no message.
                        NewPassword = null;
                        PasswordConfirm = null;
                    }
                    else
                    {
                        GotoMainPage();
                        // The typed password is dropped after navigation. Its setter also calls
                        // ClearError.
                        Password = null;
                    }
                    break;
                case LoginStatusEnum.WebExceptionMsg:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.NetworkDisconnectPopupMessage, Properties.Resources.NetworkDisconnectPopupTitle);
                    break;
                case LoginStatusEnum.InvalidEmailAndValidPwdMsg:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.InvalidemailAndValidPwdMsg);
                    InvalidEmail = true;
                    InvalidPassword = false;
                    break;
                case LoginStatusEnum.ValidEmailAndInvalidPwdMsg:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.ValidemailAndInvalidPwdMsg);
                    InvalidEmail = false;
                    InvalidPassword = true;
                    break;
                case LoginStatusEnum.InvalidEmailAndInvalidPwdMsg:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.InvalidemailAndInvalidPwdMsg);
                    InvalidEmail = true;
                    InvalidPassword = true;
                    break;
                // Only the flag for the faulty field is set here. The other flag keeps whatever
                // value it had, which is normally false because each edit runs ClearError.
                case LoginStatusEnum.ValidEmailAndEmptyPwdMsg:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.ValidemailAndEmptyPwdMsg);
                    InvalidPassword = true;
                    break;
                case LoginStatusEnum.EmptyEmailAndValidPwdMsg:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.EmptyemailAndValidPwdMsg);
                    InvalidEmail = true;
                    break;
                case LoginStatusEnum.InvalidEmailAndEmptyPwdMsg:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.InvalidemailAndEmptyPwdMsg);
                    InvalidEmail = true;
                    InvalidPassword = true;
                    break;
                case LoginStatusEnum.NotSelectCountryMsg:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.NotSelectCountryMsg);
                    NoCountry = true;
                    break;
                case LoginStatusEnum.AccountNotExistErrorMsg:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.AccountNotExistErrorMsg, Properties.Resources.ErrorMsgHeader);
                    break;
                case LoginStatusEnum.EmailOrPwdErrorMsg:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.EmailOrPwdErrorMsg);
                    InvalidEmail = true;
                    InvalidPassword = true;
                    break;
                case LoginStatusEnum.EmptyEmailAndEmptyPwdMsg:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.EmptyEmailAndEmptyPwdMsg);
                    InvalidEmail = true;
                    InvalidPassword = true;
                    break;
                case LoginStatusEnum.Limit534:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.DeviceLimitMsg, "Device limit reached");
                    break;
            }
        }


        /// <summary>
        /// Switches to the reset panel. Stale login error flags are cleared so they do not appear
        /// on the reset form.
        /// </summary>
        private void GotoResetPassword()
        {
            IsLogin = false;
            IsResetPassword = true;
            ClearError();
        }

        /// <summary>
        /// Resets only the login and reset flags; proxy flags are reset separately by
        /// ClearProxyError.
        /// </summary>
        private void ClearError()
        {
            InvalidEmail = false;
            InvalidPassword = false;
            NoCountry = false;
        }

        private void BackToLogin()
        {
            IsLogin = true;
            IsResetPassword = false;
            ClearError();
        }

        /// <summary>
        /// Requests a password reset for the current Email and SelectedCountry, with the busy
        /// indicator shown during the call. Each failure status shows its own message, except
        /// NotSelectCountry, which only sets the NoCountry flag.
        /// </summary>
        private async Task SendPassowrdReminder()
        {
            LoadingData = true;
            PasswordResetEnum resetResult = await LoginUtil.Instance.ResetPassword(Email, SelectedCountry);
            LoadingData = false;
            switch (resetResult)
            {
                case PasswordResetEnum.Error:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.NetworkDisconnectPopupMessage, Properties.Resources.NetworkDisconnectPopupTitle);
                    break;
                case PasswordResetEnum.AccountNotExist:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.AccountNotExistErrorMsg, Properties.Resources.ErrorMsgHeader);
                    break;
                case PasswordResetEnum.InvalidEmail:
                    ServiceFactory.GetService<INotificationService>().Info(Properties.Resources.InValidEmailMsg);
                    break;
                case PasswordResetEnum.DeviceIdNotMatch:
                    ServiceFactory.GetService<INotificationService>().Error(Properties.Resources.DeviceIdNotMatchedMsg);
                    break;
                case PasswordResetEnum.NotSelectCountry:
                    NoCountry = true;
                    break;
                case PasswordResetEnum.Success:
                 // The view returns to the login panel only if the user accepts the confirmation
                 // dialog. If they decline, the reset panel stays open.
                 if( ServiceFactory.GetService<INotificationService>().Confirm(Properties.Resources.ResetPwdSentMsg))
                    {
                        this.BackToLogin();
                    }
                    break;
            }
        }

        /// <summary>
        /// Submits the new password and its confirmation to LoginUtil. Validation errors such as
        /// too short or mismatched appear inline in the popup through ErrorMessageForChangePwd,
        /// while other errors use a notification. No busy indicator is shown during this call.
        /// </summary>
        private async Task ChangePassword()
        {
           PasswordChangeEnum changeResult = await LoginUtil.Instance.ChangePassword(NewPassword, PasswordConfirm,IsRemmberPassword);
            switch (changeResult)
            {
                case PasswordChangeEnum.ShortPassword:
                    ErrorMessageForChangePwd = Properties.Resources.PasswordToShortErrorMsg;
                    break;
                case PasswordChangeEnum.NotMatch:
                    ErrorMessageForChangePwd = Properties.Resources.PasswordNotMatchErrorMsg;
                    break;
                case PasswordChangeEnum.Error:
                    ServiceFactory.GetService<INotificationService>().Error(Properties.Resources.UnExpectedError);
                    break;
                case PasswordChangeEnum.Success:
                    // When the user chose to remember the password, the remembered copy is
                    // replaced with the new one so a later CheckAccountPassword returns the
                    // updated value.
                    if (IsRemmberPassword)
                        GlobalAccess.Instance.CurrentUserInfo.TypedPassword = PasswordConfirm;
                    // Closing the popup also clears ErrorMessageForChangePwd through its setter.
                    ShowChangePasswordPopup = false;
                    if (ServiceFactory.GetService<INotificationService>().Confirm(Properties.Resources.PasswordChangedMsg))
                    {
                        GotoMainPage();
                    }
                    break;
            }
        }

        private void CancelChangePassword()
        {
            ShowChangePasswordPopup = false;
        }

        /// <summary>
        /// Loads the publication view into MainRegion and the header into TopRegion. Because
        /// KeepAlive is false, Prism removes this page from its region once it is navigated away
        /// from.
        /// </summary>
        private void GotoMainPage()
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            // The parameter's key and value are the same literal string and do not carry this view
            // model instance.
            navigationParameters.Add("loginPageViewModel", "loginPageViewModel");
            regionManager.RequestNavigate("MainRegion", new Uri("MyPublication", UriKind.Relative), navigationParameters);
            regionManager.RequestNavigate("TopRegion", new Uri("HeaderControlView", UriKind.Relative));
        }

        #region Proxy
        /// <summary>
        /// Opens the proxy dialog modally, centred on the main window. Its DataContext is this view
        /// model, so the dialog's fields bind to the proxy properties below. Stored settings are
        /// loaded before ShowDialog, which blocks until SaveProxy or CancelProxy closes the window.
        /// </summary>
        private void SetProxy()
        {
            proxyWindow = new ProxySetting();
            proxyWindow.Owner = System.Windows.Application.Current.MainWindow;
            proxyWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            proxyWindow.DataContext = this;
            ReadProxyInfo();
            proxyWindow.ShowDialog();
        }

        /// <summary>
        /// Copies stored proxy settings into the bound properties; if nothing is stored, the
        /// current values are kept. Each assignment also runs ClearProxyError.
        /// </summary>
        private void ReadProxyInfo()
        {
            var proxy = SettingsUtil.Instance.GetProxyInfo();
            if (proxy != null)
            {
                ProxyEable = proxy.EnableProxyCredential;
                ProxyUserName = proxy.UserName;
                ProxyPassword = proxy.Password;
                HostAddress = proxy.Host;
                // An empty stored port leaves PortNum unchanged. A non-numeric port makes
                // int.Parse throw a FormatException out of SetProxy.
                if (!string.IsNullOrEmpty(proxy.Port))
                {
                    PortNum = int.Parse(proxy.Port);
                }
            }
        }

        /// <summary>
        /// Saves and closes only when validation passes. Otherwise the dialog stays open with the
        /// InvalidHost or InvalidPort flags set.
        /// </summary>
        private void SaveProxy()
        {
            try
            {
                if (ValidateProxyParameters())
                {
                    // A null PortNum becomes an empty string through Nullable<int>.ToString.
                    SettingsUtil.Instance.SaveProxy(new ClientProxy(ProxyEable, HostAddress, PortNum.ToString(), ProxyUserName, ProxyPassword));
                    proxyWindow.Close();
                }
            }
            catch (Exception)
            {
                // If saving throws, every proxy field is reset before the exception is rethrown to
                // the command's caller. The dialog is not closed here.
                ProxyEable = false;
                ProxyUserName = null;
                ProxyPassword = null;
                HostAddress = null;
                PortNum = null;
                throw;
            }
           
        }
        /// <summary>
        /// Checks the host and port separately so both error flags can be shown at once. Because
        /// PortNum is nullable, a null port makes the lifted comparison false. For example, PortNum
        /// = 0 sets InvalidPort and returns false, while PortNum = null passes. The user name and
        /// password are not checked here.
        /// </summary>
        private bool ValidateProxyParameters()
        {
            if (string.IsNullOrEmpty(HostAddress))
            {
                InvalidHost = true;
            }
            if (this.PortNum <= 0)
            {
                InvalidPort = true;
            }
           
            if (string.IsNullOrEmpty(HostAddress) || PortNum <= 0)

            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes the dialog without saving. Values already typed stay in the bound properties
        /// until ReadProxyInfo reloads them on the next SetProxy.
        /// </summary>
        private void CancelProxy()
        {
            proxyWindow.Close();
        }
        /// <summary>
        /// Called from every proxy field setter, so any edit hides all four proxy error markers.
        /// </summary>
        private void ClearProxyError()
        {
            InvalidUserName = false;
            InvalidPort = false;
            InvalidHost = false;
            InvalidProxyPassword = false;
        }

        #endregion

        #region IRegionMemberLifetime

        /// <summary>
        /// Returning false tells Prism to discard this view and its view model when navigation
        /// leaves the region, so the login page starts fresh each time it is shown.
        /// </summary>
        public bool KeepAlive
        {
            get { return false; }
        }

        #endregion

        /// <summary>
        /// Does nothing unless both the given email and SelectedCountry are non-empty. For a known
        /// email and country pair, it fills in the remembered password and ticks the remember
        /// checkbox only when a password was stored. For an unknown pair, it blanks the password
        /// and unticks the box. Setting Password also runs ClearError.
        /// </summary>
        public void CheckAccountPassword(string email)
        {
            if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(SelectedCountry))
            {
                var usrLoginInfo =LoginUtil.Instance.GetInfoOfLoggedUserByEmailCountry(email, SelectedCountry);
                if (usrLoginInfo != null)
                {
                    Password = usrLoginInfo.TypedPassword;
                    IsRemmberPassword = !string.IsNullOrEmpty(usrLoginInfo.TypedPassword);
                }
                else
                {
                    Password = string.Empty;
                    IsRemmberPassword = false;
                }
            }
        }
    }
}
