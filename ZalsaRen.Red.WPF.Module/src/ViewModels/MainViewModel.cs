/*
 * Holds one shared view model that lazily creates and caches the publications page and publication
 * settings view models and intercepts closing of the application's main window. The static
 * constructor subscribes to the Closing event the first time the type is used, so each close
 * request is cancelled and handed to the header view model's exit popup instead.
 */
using Microsoft.Practices.Prism.Mvvm;
using System.Windows;
using ZalsaRen.Red.WPF.Module.Views;
using System.ComponentModel;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    public class MainViewModel : BindableBase
    {
        private PublicationsPageViewModel publicationsPageViewModel = null;

        public PublicationsPageViewModel PublicationsPageViewModelInstance
        {
            get
            {
                // Created on first read and reused by every later read.
                if (null == publicationsPageViewModel)
                {
                    publicationsPageViewModel = new PublicationsPageViewModel();
                }
                return publicationsPageViewModel;
            }            
        }

        private PublicationSettingViewModel publicationSettingViewModel = null;

        public PublicationSettingViewModel PublicationSettingViewModelInstance
        {
            get
            {
                if (null == publicationSettingViewModel)
                {
                    publicationSettingViewModel = new PublicationSettingViewModel();
                }
                return publicationSettingViewModel;
            }
        }


        public InfoModel InfoModelWindow { get; internal set; }

        private MainViewModel()
        {
        }


        private static MainViewModel instance = new MainViewModel();

        static MainViewModel()
        {
            // Requires Application.Current.MainWindow to be set when the type is first touched;
            // running in the static constructor attaches the handler exactly once.
            Application.Current.MainWindow.Closing += MainWindow_Closing;
        }

        private static void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling keeps the window open, so closing depends on the exit popup.
            e.Cancel = true;
            HeaderViewModel header = HeaderViewModel.GetInstance();
            header.ExitMenuPopup();
        }       

        public static MainViewModel Instance
        {
            get
            {
                if (null == instance)
                {
                    instance = new MainViewModel();                    
                }
                return instance;
            }
        }

        

        public string Text { get; set; }

        public void Clear()
        {
        }
    }
}
