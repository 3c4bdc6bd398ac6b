using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for TOCMenu.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class TOCMenu : UserControl
    {
        public TOCMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The flag guards against re-entry. A selection that arrives while the breadcrumb change
        /// is still being awaited is dropped, not queued.
        /// </summary>
        private bool IsProcessing;
        private async void TOCItemClick(object sender, SelectionChangedEventArgs e)
        {
            // The item is read before SelectedIndex is reset. The reset clears SelectedItem and
            // raises this handler again, and that call returns on the null check.
            BreadcrumbNav breadcrumb = (sender as ListView).SelectedItem as BreadcrumbNav;
            (sender as ListView).SelectedIndex = -1;//To avoid item remain selected state

            /*  Sometimes we get multiple goTo event for current toc item, 
             * Reason is like multiple messages issue in jira-1001, the code can not finish quickly 
             * So here we ignore the goto process if there is before running process
             */
            if (IsProcessing || breadcrumb == null)
                return;

            IsProcessing = true;
            ContentPageViewModel vm = this.DataContext as ContentPageViewModel;
            if (vm != null)
            {
                await vm.BreadcrumItemExpandStatueChange(breadcrumb);
            }
            IsProcessing = false;
        }
    }
}
