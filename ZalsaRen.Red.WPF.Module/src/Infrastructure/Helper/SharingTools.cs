/*
 * Turns book content and annotations into HTML for printing and sharing, and renders HTML to PDF.
 * GetShareHtmlString fills the print template's placeholders with CSS, font size, cover, body and
 * notes. GetAnnotationShareString builds one block per annotation into the annotation template and
 * escapes user text through ReplaceEscapeCharacter. Both finish by substituting the program's base
 * directory. SaveAsPdf renders a finished HTML string to a file with fixed header and footer
 * settings. A single static PartialNotesInfo is shared by all callers: InitialPrintAnnotationInfo
 * resets it, SavePrintAnnotationInfo replaces it and GetPrintAnnotationId reads it.
 */
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Infrastructure.ControlCore;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.JsonConvertEntity;
using OpenHtmlToPdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.Helper
{
    /// <summary>
    /// The Tool class for Share
    /// </summary>
    public static class SharingTools
    {
        /// <summary>
        /// Get Final html string from selected html for document
        /// </summary>
        /// <param name="htmlContent">raw html</param>
        /// <param name="notesHtml">note text html</param>
        /// <param name="bookCoverFileName">BookCoverFileName</param>
        /// <param name="isShowHighlight">is show highlight in printout</param>
        /// <param name="isShowNote">is show note in printout</param>
        /// <returns>Final html string</returns>
        public static async Task<string> GetShareHtmlString(string htmlContent, string notesHtml, string bookCoverFileName, bool isShowHighlight, bool isShowNote)
        {
            // CSS rules collected here are injected at #ANNOTATION_CSS#; with both options on it
            // stays empty and nothing is hidden.
            string annotationCss = string.Empty;

            // Keyword spans that carry exactly this inline style keep only font-style, which drops
            // the black text and orange background; any other spelling of the style is left
            // untouched.
            htmlContent = htmlContent.Replace("class=\"keyword\" style=\"color: rgb(0, 0, 0); font-style: inherit; background-color: rgb(255, 165, 0);\"", "class=\"keyword\" style=\"font-style: inherit;\"");

            if (!isShowHighlight)
            {
                // When highlights are off, tag panels are hidden and mark and highlight colours
                // fall back to the surrounding colours through CSS.
                annotationCss += ".tagPanel_lnred {display: none;} mark{background-color:inherit;color:inherit;} .highlight_lnred{background-color:inherit;}";

                // Renaming the attributes makes the browser ignore them, so the highlight class
                // and its inline style no longer apply; only this exact attribute text is matched.
                htmlContent = htmlContent.Replace("class=\"highlight_lnred\" style", "disableclass=\"highlight_lnred\" disablestyle");
            }

            if (!isShowNote)
            {
                // The !important flag lets this rule win over other display rules on note
                // elements.
                annotationCss += ".note_lnred {display: none !important;} .printannotation{display: none;}";
            }

            string result = HtmlTools.PrintTemplateToString();
            // The stored setting is used directly as an index into FONTSIZE_LIST, so it must lie
            // within that list's bounds or the lookup throws.
            int fontSizeIndex = AppServiceBase<SettingsUtil>.Instance.GetFontSize();
            FontMenuItem customFontModel = HtmlTools.FONTSIZE_LIST[fontSizeIndex];

            var customFontsize = customFontModel.Size;
            var customFontText = customFontsize.ToString();
            // Each placeholder is replaced at every occurrence; a placeholder absent from the
            // template leaves the result unchanged.
            result = result.Replace("#FONTSIZE#", customFontText);
            result = result.Replace("#PRINT_COVER#", bookCoverFileName);
            result = result.Replace("#LOCAL_CSS#", await HtmlTools.GetLocalCss());
            result = result.Replace("#COUNTRY_CSS#", HtmlTools.GetCountryCss());
            result = result.Replace("#OSPREY_CSS#", HtmlTools.GetOspreyCss());
            result = result.Replace("#ANNOTATION_CSS#", annotationCss);
            // The body is inserted before the notes and base-directory passes, so those later
            // replacements also act on text inside the body.
            result = result.Replace("#BODY#", htmlContent);
            result = result.Replace("#ANNOTATION_NOTE#", notesHtml);
            string localDir = System.AppDomain.CurrentDomain.BaseDirectory;
            // This runs last so base-directory placeholders inside the inserted CSS, body and
            // notes also resolve to the running program's folder.
            result = result.Replace(ConstantString.BASE_DIRECTORY_PLACEHOLDER, localDir);
            return result;
        }

        /// <summary>
        ///  Get html string from Annotation list
        /// </summary>
        /// <returns></returns>
        public static string GetAnnotationShareString(IEnumerable<PrintAnnotationInfo> printAnnotationsList, bool isIncludeHighlight)
        {
            //Get template
            string result = HtmlTools.PrintAnnotationTemplateToString();

            //Get list of annotations
            string contentString = "<hr>";
            // The content starts with one <hr> and gets another after each item, so n annotations
            // yield n+1 rules and an empty list yields a single <hr>.
            foreach (PrintAnnotationInfo annotation in printAnnotationsList)
            {
                //Book title + UpdatedTime
                string titleLine = string.Format("<span style='display:block'><span class='guidcard'>{0}</span><span class='datetime'>{1}</span></span>", ReplaceEscapeCharacter(annotation.BookTitle), annotation.UpdatedTime);

                string orphanString = string.Empty;
                // Orphaned annotations get a marker placed at the front of the document title
                // span.
                if (annotation.IsOrphan)
                {
                    orphanString = "<span class='orphan'>● Orphaned</span>";
                }

                //- FullDocumentTitle
                string fullDocumentLine = string.Format("<span class='title'>{0}{1}</span>", orphanString, ReplaceEscapeCharacter(annotation.FullDocumentTitle));

                //Note
                string noteStr = string.Empty;
                // Only notes produce a note row; other annotations add an empty string to the
                // item.
                if (annotation.IsNote)
                {
                    noteStr = "<table><tr><td><img class='note_lnred' src='file:///<!--#ZalsaRen.Red.WPF.BaseDirectory#-->/Assets/note.png'></td><td class='content'>" + ReplaceEscapeCharacter(annotation.NoteText) + "</td></tr></table>";
                }

                //Category list
                string tagString = string.Empty;
                // This default yellow is used when the annotation has no category tags.
                string backGroundColor = "#FFFF00"; //initial backgroud colr

                if (annotation.CategoryTags != null && annotation.CategoryTags.Count > 0)
                {
                    // The first tag decides the highlight colour, while every tag still gets its
                    // own coloured circle and title below.
                    backGroundColor = annotation.CategoryTags[0].Color;//the first tag's backgroud covor to highlight.
                    tagString = "<span style='display:block'>";
                    foreach (AnnotationTag tag in annotation.CategoryTags)
                    {
                        tagString += string.Format("<span class='circle_lnred' style='background-color: {0};'></span><span class='tagcontent'>{1}</span>", tag.Color, ReplaceEscapeCharacter(tag.Title));
                    }
                    tagString += "</span>";
                }

                // Example: '#FFFF00' becomes 'rgba(255,255,0,0.7)'. When highlights are excluded,
                // this converted value is replaced by transparent.
                backGroundColor = convertHexToRgba(backGroundColor);
                if (!isIncludeHighlight)
                {
                    backGroundColor = "transparent";
                }

                //Hightlight
                string highlightTextLine = string.Format("<span class='highlight' style='background-color:{0}'>{1}</span>", backGroundColor, ReplaceEscapeCharacter(annotation.HighlightText));

                //Final annotation row
                string itemString = string.Format("<div class='item'>{0}{1}{2}{3}{4}</div>", titleLine, fullDocumentLine, highlightTextLine, noteStr, tagString);
                // Items appear in input order, each laid out as title line, document title,
                // highlight, note, then tags.
                contentString += itemString + "<hr>";
            }

            result = result.Replace("#BODY#", contentString);
            string localDir = System.AppDomain.CurrentDomain.BaseDirectory;
            result = result.Replace(ConstantString.BASE_DIRECTORY_PLACEHOLDER, localDir);

            return result;
        }

        /// <summary>
        /// Convert characters that need to escape to escape character
        /// </summary>
        /// <param name="source">The string that need to convert</param>
        /// <returns>The escaped string</returns>
        public static string ReplaceEscapeCharacter(string source)
        {
            // Null passes through unchanged, and empty input comes back empty.
            if (source == null)
                return source;

            // Truncation happens before escaping, so the result can exceed 5000 characters; for
            // example, 5000 '&' characters become 25000.
            if (source.Length > 5000)
            {
                source = source.Substring(0, 5000);
            }


            // The ampersand must be escaped first; otherwise the '&' of entities added by later
            // lines would be escaped again, turning '<' into '&amp;lt;'.
            source = source.Replace("&", "&amp;");
            source = source.Replace("'", "&apos;");
            source = source.Replace("\"", "&quot;");
            source = source.Replace("<", "&lt;");
            source = source.Replace(">", "&gt;");
            // Slashes and backslashes become numeric entities, so 'a/b' still displays the same
            // but holds no raw slash.
            source = source.Replace("/", "&#47;");
            source = source.Replace("\\", "&#92;");
            // Newlines become <br/> after "<", ">" and "/" are escaped, so the inserted tag
            // survives as markup. Example: "a<b\nc" becomes "a&lt;b<br/>c".
            source = source.Replace("\n", "<br/>");
            return source;
        }

        /// <summary>
        /// Expects '#rrggbb': two hex digits are read at positions 1, 3 and 5, so shorter strings
        /// or non-hex digits make Substring or int.Parse throw. Example: '#4c009a' gives
        /// 'rgba(76,0,154,0.6)'.
        /// </summary>
        private static string convertHexToRgba(string hexColor)
        {
            var opacity = "0.7";

            // These overrides match only the exact strings, case included; every other colour
            // keeps 0.7.
            if (hexColor == "#4c009a")
                opacity = "0.6";
            if (hexColor == "#363636")
                opacity = "0.5";

            var r = int.Parse(hexColor.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
            var g = int.Parse(hexColor.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
            var b = int.Parse(hexColor.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);

            return String.Format("rgba({0},{1},{2},{3})", r, g, b, opacity);
        }



        /// <summary>
        /// Save content af pdf
        /// </summary>
        /// <param name="htmlString">Html String</param>
        /// <param name="header">Header</param>
        /// <param name="path">Output path</param>
        /// <param name="CurrencyDate">Currency date shown in the footer</param>
        public async static Task SaveAsPdf(string htmlString, string header, string path, string CurrencyDate)
        {
            string leftText = "Currency Date: " + CurrencyDate;
            string centralText = $"Copyright {DateTime.Now.Year} ZalsaRen";
            var pdfDoc = Pdf.From(htmlString).
                WithGlobalSetting("margin.top", "2cm").
                WithGlobalSetting("margin.bottom", "2cm").
                WithGlobalSetting("encoding", "utf-8");
            pdfDoc = pdfDoc.WithObjectSetting("header.fontSize", "8").
                WithObjectSetting("header.left", header).
                WithObjectSetting("header.spacing", "8");

            // The renderer fills [page] and [topage] with the current page number and the total
            // page count.
            pdfDoc = pdfDoc.WithObjectSetting("footer.fontSize", "8").
                WithObjectSetting("footer.left", leftText).
                WithObjectSetting("footer.center", centralText).
                WithObjectSetting("footer.spacing", "8").
                WithObjectSetting("footer.right", "Printed page [page]/[topage]");

            // Rendering and writing run on a thread-pool thread, so the caller is not blocked;
            // exceptions surface when the returned task is awaited.
            await Task.Run(() =>
            {
                // File.Create overwrites any existing file at path, and Content() renders the
                // whole PDF into memory before any bytes are written.
                using (var fileStream = System.IO.File.Create(path))
                {
                    byte[] content = pdfDoc.Content();
                    fileStream.Write(content, 0, content.Length);
                    fileStream.Flush();
                    fileStream.Close();
                }
            });
        }

        #region Private attributes

        /// <summary>
        /// GUID and Offset of PrintAnnotationInfo
        /// </summary>
        private static PartialNotesInfo NotesInfo { get; set; }
        #endregion

        #region Public method
        /// <summary>
        /// Initial guid and offset.
        /// </summary>
        public static void InitialPrintAnnotationInfo()
        {
            // Resets the shared state to empty strings; because the property is static, every
            // caller in the process sees the reset.
            NotesInfo = new PartialNotesInfo
            {
                FirstNoteId = string.Empty,
                partialNoteInfo = string.Empty
            };
        }

        /// <summary>
        /// Save single guid and offset
        /// </summary>
        /// <param name="printAnnotationId"></param>
        /// <param name="noteinfo"></param>
        public static void SavePrintAnnotationInfo(string printAnnotationId, string noteinfo)
        {
            // Replaces the whole object instead of updating fields, so only the last saved id and
            // info are kept.
            NotesInfo = new PartialNotesInfo
            {
                FirstNoteId = printAnnotationId,
                partialNoteInfo = noteinfo
            };
        }

        /// <summary>
        /// Get printannotation ids by position
        /// </summary>
        /// <param name="intersectIds"></param>
        /// <returns></returns>
        public static List<string> ReorderIntersectId(string intersectIds)
        {
            // Input is 'id,offset' entries joined by '|'. Each entry needs a comma, and a
            // non-empty offset must parse as an integer. Example: 'a,30|b,5|c,' yields
            // ['c','b','a'], because the empty offset counts as 0.
            var orderList = intersectIds.Split('|').ToList();
            var entries = from intersectId in orderList
                     let id = intersectId.Split(',')[0]
                     let offset = string.IsNullOrEmpty(intersectId.Split(',')[1]) ? 0 : Convert.ToInt32(intersectId.Split(',')[1])
                     select new
                     {
                         Id = id,
                         Offset = offset
                     };

            // OrderBy is stable, so ids with equal offsets keep their input order.
            return entries.OrderBy(entry => entry.Offset).Select(entry => entry.Id).ToList();
        }

        /// <summary>
        /// Get the all guid and offset
        /// </summary>
        /// <returns></returns>
        public static PartialNotesInfo GetPrintAnnotationId()
        {
            // Creates an empty instance when nothing has been saved yet, so the result is never
            // null.
            if (NotesInfo == null)
            {
                NotesInfo = new PartialNotesInfo
                {
                    FirstNoteId = string.Empty,
                    partialNoteInfo = string.Empty
                };
            }

            return NotesInfo;
        }
        #endregion          
    }
}
