/*
 * Runs the actions behind the application's header menu: signing out, exiting, minimising the main
 * window, and opening dialogs for contact details, terms, info pages, the FAQ and organising
 * looseleafs. GetInstance hands out one shared instance. Constructing an instance subscribes it to
 * two Prism event aggregator events, one that minimises the main window and one that asks before
 * exiting. Dialogs open through IDialogService with a BaseContext that carries a title and either
 * a model or an HTML string. Confirmations go through INotificationService, and HTML page text
 * comes from SettingsUtil with a style block appended.
 */
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Dialog;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.Infrastructure.Notification;
using ZalsaRen.Red.WPF.Module.Views.Settings;
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.PubSubEvents;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Regions;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    public class HeaderViewModel
    {
        /// <summary>
        /// CSS passed to SettingsUtil for the about page; body overflow auto lets long HTML content
        /// scroll inside the dialog.
        /// </summary>
        private const String settingHtmlAppendStyle = "<style> body{overflow:auto; } </style>";
        /// <summary>
        /// Uses the same overflow rule and adds list indentation and line spacing, for the info
        /// page built in ShowLNRedWindow.
        /// </summary>
        private const String lNRedHtmlAppendStyle = "<style>ul { margin-left:20px;} body{overflow:auto; } li{ line-height:25px;} </style>";
        private static readonly object instanceLock = new object();
        /// <summary>
        /// Created lazily by GetInstance; the lock plus the second null check stop two threads from
        /// both creating it on first use.
        /// </summary>
        private static HeaderViewModel instance;

        public HeaderViewModel()
        {
            // Subscribing here ties the handlers to each instance, so every HeaderViewModel
            // constructed, including through the public constructor, registers its own pair of
            // handlers.
            IEventAggregator eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>();
            eventAggregator.GetEvent<MinimiseApplicationKeyEnterEvent>().Subscribe(ExitTrayClick);
            eventAggregator.GetEvent<ApplicationExitKeyEnterEvent>().Subscribe(ExitMenuPopup);
        }
        public static HeaderViewModel GetInstance()
        {
            if (instance == null)
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new HeaderViewModel();
                    }
                }

            return instance;
        }

        public void SignOut()
        {
            // Logs out before any navigation, then sends MainRegion to the LoginPage view and
            // deactivates the first active view in TopRegion; First() throws
            // InvalidOperationException if TopRegion has no active view.
            AppServiceBase<LoginUtil>.Instance.Logout();

            var regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();

            regionManager.RequestNavigate("MainRegion", new Uri("LoginPage", UriKind.Relative));

            IRegion region = regionManager.Regions["TopRegion"];
            var firstView = region.ActiveViews.First();
            region.Deactivate(firstView);
        }

        public void ShowGuidWindow()
        {
            new ViewtourDialog().Show();
        }

        public void SignoutPopUp()
        {
            INotificationService notificationService = ServiceFactory.GetService<INotificationService>();
            // SignOut runs only when Confirm returns true; declining leaves the session as it is.
            if (notificationService.Confirm(Properties.Resources.THANQ_FOR_USING_DL_SIGNOUT, Properties.Resources.SIGN_OUT))
            {
                SignOut();
            }
        }

        public void ExitMenuPopup()
        {
            INotificationService notificationService = ServiceFactory.GetService<INotificationService>();
            if (notificationService.Confirm(Properties.Resources.THANQ_FOR_USING_DL_EXIT, Properties.Resources.EXIT))
            {
                Exit();
            }
        }
        /// <summary>
        /// Behaves like the parameterless overload; the int argument is not used.
        /// </summary>
        public void ExitMenuPopup(int i = 0)
        {
            INotificationService notificationService = ServiceFactory.GetService<INotificationService>();
            if (notificationService.Confirm(Properties.Resources.THANQ_FOR_USING_DL_EXIT, Properties.Resources.EXIT))
            {
                Exit();
            }
        }

        public void Exit()
        {
          
            // Environment.Exit ends the process at once with exit code 0, so the usual WPF
            // Application shutdown sequence does not run.
            System.Environment.Exit(0);
        }
        public void ExitTrayClick()
        {
            System.Windows.Application.Current.MainWindow.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Behaves like the parameterless overload; the int argument is not used.
        /// </summary>
        public void ExitTrayClick(int i = 0)
        {
            System.Windows.Application.Current.MainWindow.WindowState = System.Windows.WindowState.Minimized;
        }

        public void ShowContactUs()
        {
            // Contact details come from the signed-in user's country, so CurrentUserInfo and its
            // Country must be set before this is called.
            var loginUserDetails = GlobalAccess.Instance.CurrentUserInfo;
            ServiceFactory.GetService<IDialogService>().ShowDialogWithParam<ContactUs, Common.BusinessModel.ContactUs>(
                new BaseContext<Common.BusinessModel.ContactUs>("Contact Us",
                loginUserDetails.Country.ContactUs));
        }

        public void ShowTermsAndConditions()
        {
            // Looks up the terms by the current user's country code and shows them as HTML in the
            // shared SettingCommon dialog.
            var htmlText = AppServiceBase<SettingsUtil>.Instance.GetTermsAndConditionsByCountryCode(GlobalAccess.Instance.CurrentUserInfo.Country.CountryCode);
            var title = Properties.Resources.TERMS_AND_CONDITIONS;
            ServiceFactory.GetService<IDialogService>().
                ShowDialogWithParam<SettingCommon, String>(new BaseContext<String>(title, htmlText));
        }

        public void ShowAboutLNWindow()
        {
            var htmlText = AppServiceBase<SettingsUtil>.Instance.GetZalsaRenInfo(settingHtmlAppendStyle);
            var title = Properties.Resources.ABOUT_ZALSAREN;
            ServiceFactory.GetService<IDialogService>().
                ShowDialogWithParam<SettingCommon, String>(new BaseContext<String>(title, htmlText));
        }

        public void ShowLNRedWindow()
        {
            var htmlText = AppServiceBase<SettingsUtil>.Instance.GetZalsaRenRedInfo(lNRedHtmlAppendStyle);
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            var versionText = string.Format("{0}.{1}.{2}", version.Major.ToString(), version.Minor.ToString(), version.Build.ToString());
            // The replacements run in order. The sync-time placeholder becomes the resource label,
            // a space and the last sync time. Then one product name is swapped for another
            // everywhere, including in the text just inserted. Last, the version placeholder is
            // filled.
            htmlText = htmlText.Replace(ConstantString.SYNCTIME_PLACEHOLDER, Properties.Resources.LSST + ConstantString.SPACE_CHARACTER + AppServiceBase<SettingsUtil>.Instance.GetLastSyncedTime()).Replace("ZalsaRen Red", "Telbeno Red").Replace(ConstantString.VersionInfo_PLACEHOLDER, versionText);
            var title = Properties.Resources.ABOUT_DIGITALLOOSELEAF;
            ServiceFactory.GetService<IDialogService>().
                ShowDialogWithParam<SettingCommon, String>(new BaseContext<String>(title, htmlText));
        }
        public void ShowFAQWindow()
        {
            ServiceFactory.GetService<IDialogService>().
                ShowDialog<FAQ>();
        }

        public void DeleteDLFromPopUp(PublicationViewModel publication)
        {
            INotificationService notificationService = ServiceFactory.GetService<INotificationService>();
            // The async callback removes the publication by its BookId through the main view
            // model's publications page; Confirm decides whether and when that callback runs.
            notificationService.Confirm(Properties.Resources.DeletePublicationAlertMsg, async () =>
            {
                await MainViewModel.Instance.PublicationsPageViewModelInstance.RemovePublication(publication.BookId);
            }
            , Properties.Resources.DeletePublicationAlertTitle);
        }

        public void OrganizeLooseleafWindow()
        {
            ServiceFactory.GetService<IDialogService>().
               ShowDialog<Views.OrganiseLooseleafs>();
        }
    }
}
