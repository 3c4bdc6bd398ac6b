/*
 * Code-behind for an update page that creates its own UpdatePageViewModel, with a back handler
 * that asks the Prism region manager to show MyPublication in MainRegion.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZalsaRen.Red.WPF.Module.ViewModels;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using Microsoft.Practices.Prism.Regions;


namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for UpdatePage.xaml
    /// </summary>
    public partial class UpdatePage : UserControl
    {
        /// <summary>
        /// UpdatePage
        /// </summary>
        public UpdatePage()
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so XAML bindings resolve against this view
            // model.
            DataContext = new UpdatePageViewModel();
        }


        private void GotoBack(object sender, RoutedEventArgs e)
        {
            var regionMgr = ServiceFactory.GetService<IRegionManager>();
            // The relative Uri holds only a view name, which region navigation resolves.
            regionMgr.RequestNavigate("MainRegion", new Uri("MyPublication", UriKind.Relative));
        }
    }
}
