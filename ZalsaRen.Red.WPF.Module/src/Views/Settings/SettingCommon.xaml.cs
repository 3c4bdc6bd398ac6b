/*
 * Shows a titled window whose body is an HTML string rendered in a Windows Forms web browser
 * control. Both handlers are attached before the HTML is assigned, so they are in place for its
 * first load. Once loaded, every anchor gets a blank target, and navigation to URLs with a
 * recognised host is cancelled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;

namespace ZalsaRen.Red.WPF.Module.Views.Settings
{
    ///<summary>
    /// Setting View
    /// </summary>
    public partial class SettingCommon : WindowBase
    {
        public SettingCommon(BaseContext<string> dataContext)
        {
            InitializeComponent();
            this.Title = dataContext.Title;
            this.webContent.DocumentCompleted += WebContent_DocumentCompleted;
            this.webContent.Navigating += WebContent_Navigating;
            this.webContent.DocumentText = dataContext.Content;
        }
        private void WebContent_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
            // Links to a DNS name or IP address are blocked, while URLs whose host type is Unknown
            // are let through.
            if (e.Url.HostNameType != UriHostNameType.Unknown)
                e.Cancel = true;
        }
        private void WebContent_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
            var links = webContent.Document.GetElementsByTagName("a");
            foreach (System.Windows.Forms.HtmlElement link in links)
            {
                link.SetAttribute("target", "_blank");
            }
        }
    }
}
