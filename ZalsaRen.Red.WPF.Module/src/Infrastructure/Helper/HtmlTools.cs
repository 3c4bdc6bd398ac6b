/*
 * Builds HTML strings for the module's pages: templates from resources with the base directory
 * filled in, help-screen slides, CSS link tags and wrapped content pages. SetBookInfo stores the
 * current book's id, country code and flags in static properties. PageSplit, GetLocalCss,
 * GetCountryCss, GetOspreyCss and GetCaseTableCss read those properties, so SetBookInfo must be
 * called first for each book. The class also keeps the last selected HTML, copies text to the
 * clipboard and parses points. All state is static and shared by every caller.
 */
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.Helper
{
    public static class HtmlTools
    {
        #region Property
        private static string TemplateString { get; set; }
        private static string DictionaryTemplate { get; set; }
        private static string IndexTemplate { get; set; }
        /// <summary>
        /// Holds the last help screen built; each call to HelpScreenTemplateToString overwrites it.
        /// </summary>
        private static string HelpScreenTemplate { get; set; }
        private static string ViewtourTemplate { get; set; }

        private static int BookId { get; set; }

        private static string CountryCode { get; set; }

        private static string SelectHtml { get; set; }

        /// <summary>
        /// True when the dpis string passed to SetBookInfo is longer than 8 characters; it turns on
        /// the hv.css link.
        /// </summary>
        private static bool IsHV { get; set; }

        /// <summary>
        /// Sets the bottom margin PageSplit gives each page: 0 px when true, 10 px otherwise.
        /// </summary>
        private static bool IsPBO { get; set; }

        private static bool IsCT { get; set; }     
        
        /// <summary>
        /// Font size choices with IDs 0 to 3, growing from 12 to 22.5 in size.
        /// </summary>
        public static readonly List<FontMenuItem> FONTSIZE_LIST = new List<FontMenuItem>()
        {
            new FontMenuItem(){ID = 0, Size = 12, Description = "Small"},
            new FontMenuItem(){ID = 1, Size = 15, Description = "Normal"},
            new FontMenuItem(){ID = 2, Size = 18, Description = "Large"},
            new FontMenuItem(){ID = 3, Size = 22.5, Description = "Extra Large"}
        };

        public static string HtmlTemplateToString()
        {
            // The resource template comes back with every BASE_DIRECTORY_PLACEHOLDER replaced by
            // the application's base directory, so links written with the placeholder point into
            // the application folder. The other *TemplateToString methods follow the same pattern,
            // except ViewtourTemplateToString.
            string strBaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            return Resources.htmlDoc.Replace(ConstantString.BASE_DIRECTORY_PLACEHOLDER, strBaseDirectory);
        }

        public static string PrintTemplateToString()
        {
            string strBaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            return Resources.HtmlPrint.Replace(ConstantString.BASE_DIRECTORY_PLACEHOLDER, strBaseDirectory);
        }

        public static string IndexTemplateToString()
        {
            string strBaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            return Resources.HtmlIndex.Replace(ConstantString.BASE_DIRECTORY_PLACEHOLDER, strBaseDirectory);
        }

        public static string PrintAnnotationTemplateToString()
        {
            string strBaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            return Resources.HtmlAnnotations.Replace(ConstantString.BASE_DIRECTORY_PLACEHOLDER, strBaseDirectory);
        }

        public static void Copy(string content)
        {
            // Both clipboard calls must run on an STA thread, such as the UI thread; clearing
            // first drops any formats already on the clipboard.
            Clipboard.Clear();
            Clipboard.SetDataObject(content);
        }

        public static string DictionaryTemplateToString()
        {
            string strBaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            return Resources.HtmlDictionary.Replace(ConstantString.BASE_DIRECTORY_PLACEHOLDER, strBaseDirectory);
        }

        public static string HelpScreenTemplateToString(int statue)
        {
            HelpScreenTemplate = Resources.HtmlHelpScreen;
            string helperImage = string.Empty;
            string strBaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // statue picks the slide set: 0 for content, 1 for annotation and 2 for publication
            // images. Any other value replaces #IMAGE# with an empty string.
            switch (statue)
            {
                case 2:
                    helperImage = string.Format(
                        @"<div data-p='112.50' style='display: none;'>
                    <img data-u='image' src='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->Assets\HelperScreen\publication-1.png' />
                </div>
                <div data-p='112.50' style='display: none;'>
                    <img data-u='image' src='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->Assets\HelperScreen\publication-2.png' />
                </div>
                <div data-p='112.50' style='display: none;'>
                    <img data-u='image' src='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->Assets\HelperScreen\publication-3.png' />
                </div>"
                                      );
                    break;
                case 0:
                    helperImage = string.Format(
                             @"<div data-p='112.50' style='display: none;'>
                    <img data-u='image' src='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->Assets/HelperScreen/content-1.png' />
                </div>
                <div data-p='112.50' style='display: none;'>
                    <img data-u='image' src='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->Assets/HelperScreen/content-2.png' />
                </div>
                <div data-p='112.50' style='display: none;'>
                    <img data-u='image' src='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->Assets/HelperScreen/content-3.png' />
                </div>
                <div data-p='112.50' style='display: none;'>
                    <img data-u='image' src='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->Assets/HelperScreen/content-4.png' />
                </div>"
         );
                    break;
                case 1:
                    helperImage = string.Format(
                            @" <div data-p='112.50' style='display: none;'>
                    <img data-u='image' src='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->Assets/HelperScreen/annotation-1.png' />
                </div>
                <div data-p='112.50' style='display: none;'>
                    <img data-u='image' src='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->Assets/HelperScreen/annotation-2.png' />
                </div>
                <div data-p='112.50' style='display: none;'>
                    <img data-u='image' src='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->Assets/HelperScreen/annotation-3.png' />
                </div>
                <div data-p='112.50' style='display: none;'>
                    <img data-u='image' src='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->Assets/HelperScreen/annotation-4.png' />
                </div>
                ");
                    break;
            }

            // The images are inserted first so that the base-directory replace on the next line
            // also covers any placeholder inside the inserted markup.
            HelpScreenTemplate = HelpScreenTemplate.Replace("#IMAGE#", helperImage);
            return HelpScreenTemplate.Replace(ConstantString.BASE_DIRECTORY_PLACEHOLDER, strBaseDirectory);
        }

        public static string ViewtourTemplateToString()
        {
            // Returned as stored; no placeholder is replaced here.
            return Resources.HtmlViewtour;
        }

        public static Point ConvertToPoint(string x, string y)
        {
            try
            {
                // Only whole numbers parse. Input such as "10.5", null or an overflowing value
                // gives the default Point (0,0), the same result as a real zero input.
                return new Point(int.Parse(x), int.Parse(y));
            }
            catch
            {
                return new Point();
            }
        }

        public static string PageSplit(string html, int tocId)
        {
            //replace the icon address to local address.
            string basepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets\\");
            string cb = "cb.png";
            string cbcc = "cbcc.gif";
            string nzcitator = "nzcitator.gif";
            string cautionary = "cautionary.png";
            string citation = "citation.png";
            string negative = "negative.png";
            string neutral = "neutral.png";
            string positive = "positive.png";
            string leg1 = "leg1.gif";
            // Replace rewrites every occurrence, even inside longer names: "xcb.png" becomes "x"
            // followed by basepath and "cb.png". The html must therefore be unprocessed, because a
            // second pass would add the prefix again.
            html = html.Replace(cb, basepath + cb);
            html = html.Replace(cbcc, basepath + cbcc);
            html = html.Replace(nzcitator, basepath + nzcitator);

            html = html.Replace(cautionary, basepath + cautionary);
            html = html.Replace(citation, basepath + citation);
            html = html.Replace(negative, basepath + negative);
            html = html.Replace(neutral, basepath + neutral);
            html = html.Replace(positive, basepath + positive);
            html = html.Replace(leg1, basepath + leg1);
            int marginBottom = IsPBO ? 0 : 10;
            // For tocId 5 with IsPBO false, the page opens with <div id='tocId5' class='layouttoc'
            // style=' margin-bottom:10px;' >, and the closing div is added after the content.
            html = string.Format("<div id='tocId{0}' class='layouttoc' style=' margin-bottom:{1}px;' >", tocId, marginBottom) + html + "</div>";
            return html;
        }

        public async static System.Threading.Tasks.Task<string> GetLocalCss()
        {
            var css_content = string.Empty;
            // Uses the BookId stored by SetBookInfo; a null or empty file name returns an empty
            // string without reading anything.
            var css_path = AppServiceBase<PublicationContentUtil>.Instance.GetLocalCssFilename(BookId);
            if (string.IsNullOrEmpty(css_path)) return css_content;
            // The file is read asynchronously and the reader is disposed before the method
            // returns; a missing file throws from the StreamReader constructor.
            using (StreamReader sr_local_css = new StreamReader(css_path))
            {
                css_content = await sr_local_css.ReadToEndAsync();
            }
            return css_content;
        }

        public static string GetCountryCss()
        {
            // CountryCode is lowercased into the file name, so "NZ" gives nz.css. The call throws
            // if SetBookInfo has not set a country code.
            return string.Format(@"<link rel='stylesheet' type='text/css' href='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->/Html/Css/{0}.css' />", CountryCode.ToLower());
        }

        public static string GetOspreyCss()
        {
            string css_template = string.Empty;
            // Returns an empty string when the flag is off, so callers can always append the
            // result.
            if (IsHV)
            {
                css_template = @"<link rel='stylesheet' type='text/css' href='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->/Html/Css/hv.css'/>";
            }
            return css_template;
        }

        public static string GetCaseTableCss()
        {
            string css_template = string.Empty;
            if (IsCT)
            {
                css_template = @"<link rel='stylesheet' type='text/css' href='<!--#ZalsaRen.Red.WPF.BaseDirectory#-->/Html/Css/MW3.css'/>";
            }
            return css_template;
        }

        public static void SetBookInfo(int bookId, string countryCode, bool isPBO, string dpis, bool isCT)
        {
            BookId = bookId;
            CountryCode = countryCode;
            IsPBO = isPBO;
            // dpis must not be null; only its length is tested.
            IsHV = dpis.Length > 8;
            IsCT = isCT;
        }

        public static void SaveSelectHtml(string selectHtml)
        {
            SelectHtml = selectHtml;
        }

        public static string GetSelectHtml()
        {
            // Null and empty both return an empty string, so callers never get null.
            if (!string.IsNullOrEmpty(SelectHtml))
            {
                return SelectHtml;
            }
            return string.Empty;
        }

        #endregion
    }
}
