/*
 * Prism module that registers its services and views in the Unity container, then picks the first
 * screen to show. Prism builds the module before calling Initialize, so the named view
 * registrations in the constructor exist by the time Initialize requests navigation. Each
 * navigation Uri is resolved through the ViewNames key its view was registered under. Initialize
 * chooses between the view tour, the login page, and the publications page with the header, based
 * on stored last-login details and the current user.
 */
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Unity;
using Unity.Lifetime;
using System;
using ZalsaRen.Red.WPF.Module.Views;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Notification;
using ZalsaRen.Red.WPF.Module.Infrastructure.Dialog;


using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
namespace ZalsaRen.Red.WPF.Module
{
    /// <summary>
    /// Module initialization
    /// </summary>
    public class ModuleInit : IModule
    {
        /// <summary>
        /// Prism region manager
        /// </summary>
        private IRegionManager regionManager;

        /// <summary>
        /// ModuleInit
        /// </summary>
        /// <param name="container">Unity container</param>
        /// <param name="regionManager">Prism region manager</param>
        public ModuleInit(IUnityContainer container, IRegionManager regionManager)
        {
            this.regionManager = regionManager;

            // ContainerControlledLifetimeManager keeps these single instances for the container's
            // lifetime, so every resolve of INotificationService or IDialogService returns the
            // same object.
            container.RegisterInstance(typeof(INotificationService), new NotificationService(), new ContainerControlledLifetimeManager());
            container.RegisterInstance(typeof(IDialogService), new DialogService(), new ContainerControlledLifetimeManager());
            // Region navigation resolves views by these ViewNames.
            container.RegisterType<object, PublicationsPage>(ViewNames.MyPublication);
            container.RegisterType<object, ContentPage>(ViewNames.Content);
            container.RegisterType<object, LoginPage>(ViewNames.LoginPage);

            container.RegisterType<object, HeaderControlView>(ViewNames.HeaderControlView);

            container.RegisterType<object, AnnotationsPage>(ViewNames.AnnotationsPage);

            container.RegisterType<object, ViewtourLoginPage>(ViewNames.ViewtourLogin);

            container.RegisterType<object, PublicaitonInfoPage>(ViewNames.PublicaitonInfoPage);

            container.RegisterType<object, PublicationManagement>(ViewNames.PublicationManagement);

            container.RegisterType<object, UpdatePage>(ViewNames.UpdateAllPage);
        }

        /// <summary>
        /// view part initialization
        /// </summary>
        public void Initialize()
        {
            // A first login goes only to the view tour, whatever the current user is; the other
            // two cases depend on GlobalAccess.Instance.CurrentUserInfo.
            if (IsFirstLogin())
            {
                this.regionManager.RequestNavigate(RegionNames.MainRegion, new Uri(ViewNames.ViewtourLogin, UriKind.Relative));
            }
            else
            {

                if (GlobalAccess.Instance.CurrentUserInfo == null)
                {
                    this.regionManager.RequestNavigate(RegionNames.MainRegion, new Uri(ViewNames.LoginPage, UriKind.Relative));
                    // Returning here leaves TopRegion without the header view, which is only added
                    // once a current user exists.
                    return;
                }
                this.regionManager.RequestNavigate(RegionNames.MainRegion, new Uri(ViewNames.MyPublication, UriKind.Relative));
                this.regionManager.RequestNavigate(RegionNames.TopRegion, new Uri(ViewNames.HeaderControlView, UriKind.Relative));

            }
        }

        /// <summary>
        /// Any stored last-login record means an earlier login happened; only a null result from
        /// GetLastUserLoginInfo counts as a first login.
        /// </summary>
        private bool IsFirstLogin()
        {
            LoginUserDetails userdetails = LoginUtil.Instance.GetLastUserLoginInfo();
            if(userdetails != null)
            {
                return false;
            }
            return true;
        }
    }
}
