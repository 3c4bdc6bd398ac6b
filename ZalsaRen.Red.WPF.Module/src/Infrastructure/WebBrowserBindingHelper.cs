/*
 * Builds complete HTML pages by filling placeholder tokens in an HTML template with the saved font
 * size, several CSS blocks from HtmlTools, the body markup and the application base directory. The
 * attached Html property drives the on-screen path. Setting it on a WebBrowser triggers
 * OnHtmlChanged, which fills the display template and navigates the browser to the result.
 * GetPrintHtmlString runs the same substitutions on the print template and returns the string
 * instead of showing it.
 */
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ZalsaRen.Red.WPF.Module.Infrastructure
{
    public class WebBrowserBindingHelper
    {
        // Using a DependencyProperty as the backing store for Html.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HtmlProperty =
            DependencyProperty.RegisterAttached("Html", typeof(string), typeof(WebBrowserBindingHelper),
            new PropertyMetadata(null, OnHtmlChanged));

        public static string GetHtml(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(HtmlProperty);
        }

        public static void SetHtml(DependencyObject dependencyObject, string value)
        {
            dependencyObject.SetValue(HtmlProperty, value);
        }

        private static async void OnHtmlChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var browser = d as WebBrowser;

            // Targets that are not a WebBrowser, and null or empty values, are ignored, which
            // leaves the current page unchanged.
            if (browser == null || e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                return;
            }

            string htmlString = e.NewValue.ToString();
            string local_css;
            string htmlTemplateString = HtmlTools.HtmlTemplateToString();

            //FONTSIZE#
            var fontSizeIndex = AppServiceBase<SettingsUtil>.Instance.GetFontSize();
            // The saved font size is an index into FONTSIZE_LIST, and the chosen item's Size
            // replaces the #FONTSIZE# token.
            FontMenuItem fontSize = HtmlTools.FONTSIZE_LIST[fontSizeIndex];
            string outerFontSize = fontSize.Size.ToString();
            htmlTemplateString = htmlTemplateString.Replace("#FONTSIZE#", outerFontSize);

            //LOCAL_CSS#
            local_css = await HtmlTools.GetLocalCss();
            htmlTemplateString = htmlTemplateString.Replace("#LOCAL_CSS#", local_css);

            //COUNTRY_CSS#
            htmlTemplateString = htmlTemplateString.Replace("#COUNTRY_CSS#", HtmlTools.GetCountryCss());

            //OSPREY_CSS#
            htmlTemplateString = htmlTemplateString.Replace("#OSPREY_CSS#", HtmlTools.GetOspreyCss());
            // Only the display template gets the case-table CSS; the print path has no such step.
            htmlTemplateString = htmlTemplateString.Replace("#CASETABLE_CSS#", HtmlTools.GetCaseTableCss());

            // The body is inserted after the style tokens are replaced, so any of those tokens
            // inside the body stay as written. The base-directory placeholder is replaced
            // afterwards, so it is filled in within the body too.
            htmlTemplateString = htmlTemplateString.Replace("#BODY#", htmlString);

            // 获取 Base Url 后面使用
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            htmlTemplateString = htmlTemplateString.Replace(ConstantString.BASE_DIRECTORY_PLACEHOLDER, baseDirectory);
            browser.NavigateToString(htmlTemplateString);
        }

        /// <summary>
        /// Performs the same steps as OnHtmlChanged on the print template, but it does no null or
        /// empty check on body and skips #CASETABLE_CSS#. It returns the filled string.
        /// </summary>
        public static async Task<string> GetPrintHtmlString(string body)
        {
            string local_css;
            string htmlTemplateString = HtmlTools.PrintTemplateToString();

            //FONTSIZE#
            var fontSizeIndex = AppServiceBase<SettingsUtil>.Instance.GetFontSize();
            FontMenuItem fontSize = HtmlTools.FONTSIZE_LIST[fontSizeIndex];
            string outerFontSize = fontSize.Size.ToString();
            htmlTemplateString = htmlTemplateString.Replace("#FONTSIZE#", outerFontSize);

            //LOCAL_CSS#
            local_css = await HtmlTools.GetLocalCss();
            htmlTemplateString = htmlTemplateString.Replace("#LOCAL_CSS#", local_css);

            //COUNTRY_CSS#
            htmlTemplateString = htmlTemplateString.Replace("#COUNTRY_CSS#", HtmlTools.GetCountryCss());

            //OSPREY_CSS#
            htmlTemplateString = htmlTemplateString.Replace("#OSPREY_CSS#", HtmlTools.GetOspreyCss());

            htmlTemplateString = htmlTemplateString.Replace("#BODY#", body);

            // 获取 Base Url 后面使用
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            htmlTemplateString = htmlTemplateString.Replace(ConstantString.BASE_DIRECTORY_PLACEHOLDER, baseDirectory);

            return htmlTemplateString;
        }
    }
}
