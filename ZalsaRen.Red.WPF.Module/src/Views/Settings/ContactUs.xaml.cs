using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;
using System;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using ZalsaRen.Red.WPF.Module.Controls;
using System.Diagnostics;

namespace ZalsaRen.Red.WPF.Module.Views.Settings
{
    /// <summary>
    /// Interaction logic for ContactUs.xaml
    /// </summary>
    public partial class ContactUs : WindowBase
    {
        /// <summary>
        /// The view model wraps only Content; Title is applied to the window directly.
        /// </summary>
        public ContactUs(BaseContext<ZalsaRen.Red.Common.BusinessModel.ContactUs> datacontext)
        {
            InitializeComponent();
            this.Title = datacontext.Title;
            this.DataContext = new ContactUsViewModel(datacontext.Content);
        }
        /// <summary>
        /// Handles the RequestNavigate event of the Hyperlink control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RequestNavigateEventArgs"/> instance containing the event data.</param>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // AbsoluteUri assumes an absolute URI; the shell hands it to the default browser or
            // mail client outside this window.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            // Marking the event handled stops WPF from also navigating inside the window.
            e.Handled = true;
        }
    }
}
