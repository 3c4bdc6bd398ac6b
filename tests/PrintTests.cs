/*
 * Checks the HTML that SharingTools builds for printing an annotation list and a shared passage,
 * and the PDF made from that HTML. The annotation list is built straight from PrintAnnotationInfo
 * objects. The passage needs a fresh database, because the font size it fills into the template
 * comes from saved settings and the stylesheet from HtmlTools.SetBookInfo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.JsonConvertEntity;

namespace ZalsaRen.Red.Tests
{
    /// <summary>
    /// The HTML that SharingTools builds for printing, and its PDF through the OpenHtmlToPdf stand-in.
    /// </summary>
    public class PrintTests
    {
        [Fact]
        public void AnnotationListIsColouredByItsFirstTagEscapedAndSavedAsPdf()
        {
            var tags = new List<AnnotationTag> { new AnnotationTag { Title = "Dark", Color = "#363636" }, new AnnotationTag { Title = "Key", Color = "#ffd800" } };
            var items = new[]
            {
                new PrintAnnotationInfo { BookTitle = "Tax & Co", FullDocumentTitle = "Card > Part", HighlightText = "a<b\nc", CategoryTags = tags, IsNote = true, NoteText = "my note", UpdatedTime = "01 Jan 2026" },
                new PrintAnnotationInfo { BookTitle = "Evidence", FullDocumentTitle = "Card > Gone", HighlightText = "plain", IsOrphan = true, UpdatedTime = "02 Jan 2026" }
            };

            string html = SharingTools.GetAnnotationShareString(items, true);
            Assert.Contains("Tax &amp; Co", html);
            // The highlight takes the first tag's colour at half opacity: #363636 is 0x36 = 54 per
            // channel, giving rgba(54,54,54,0.5); the text is escaped and its newline becomes
            // <br/>.
            Assert.Contains("background-color:rgba(54,54,54,0.5)'>a&lt;b<br/>c</span>", html);
            Assert.Contains("<span class='tagcontent'>Key</span>", html);
            Assert.Contains(AppDomain.CurrentDomain.BaseDirectory + "/Assets/note.png", html);
            Assert.Contains("● Orphaned</span>Card &gt; Gone", html);
            // An item with no tags falls back to rgba(255,255,0,0.7) while colouring is on.
            Assert.Contains("background-color:rgba(255,255,0,0.7)'>plain", html);
            Assert.DoesNotContain("#BODY#", html);
            // With the second argument false, the same item's highlight is transparent.
            Assert.Contains("background-color:transparent'>plain", SharingTools.GetAnnotationShareString(items, false));

            // A random file name in the temp folder keeps runs apart; the file is deleted before
            // the checks so a failed assertion leaves nothing behind.
            string pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            SharingTools.SaveAsPdf(html, string.Empty, pdf, "03 Jan 2026").Wait();
            // Latin-1 maps each byte to one character, so the PDF can be searched as text; the
            // parenthesised strings below are PDF string literals.
            string text = File.ReadAllText(pdf, Encoding.Latin1);
            File.Delete(pdf);
            Assert.StartsWith("%PDF", text);
            Assert.Contains("(Currency Date: 03 Jan 2026)", text);
            Assert.Contains("(Printed page 1/1)", text);
            Assert.Contains("(my note)", text);
        }

        [Fact]
        public async Task SharedPassageFillsThePrintTemplateAndHidesWhatIsLeftOut()
        {
            TestDatabase.Create();
            SettingsUtil.Instance.SaveFontSize(2);
            // Region NZ makes the template link nz.css.
            HtmlTools.SetBookInfo(0, "NZ", false, string.Empty, false);
            string body = "<span class=\"highlight_lnred\" style=\"background-color: #ffd800\">x</span>"
                + "<span class=\"keyword\" style=\"color: rgb(0, 0, 0); font-style: inherit; background-color: rgb(255, 165, 0);\">k</span>";

            string shown = await SharingTools.GetShareHtmlString(body, "<p>n</p>", "cover.png", true, true);
            // No #NAME# placeholder or <!--# marker may remain once the template is filled.
            Assert.DoesNotMatch("#[A-Z_]+#|<!--#", shown);
            // Saved font size 2 gives 18px, the same size ID 2 has when zooming.
            Assert.Contains("font-size: 18px", shown);
            Assert.Contains("/Html/Css/nz.css", shown);
            Assert.Contains("<span class=\"highlight_lnred\" style=", shown);
            // The keyword span keeps only its font-style; its colour and background are dropped.
            Assert.Contains("<span class=\"keyword\" style=\"font-style: inherit;\">k", shown);

            string hidden = await SharingTools.GetShareHtmlString(body, "<p>n</p>", "cover.png", false, false);
            // With both flags false, highlight spans lose their effect by renaming class and style
            // to disableclass and disablestyle, and CSS rules hide tag panels and notes.
            Assert.Contains("disableclass=\"highlight_lnred\" disablestyle=", hidden);
            Assert.Contains(".tagPanel_lnred {display: none;}", hidden);
            Assert.Contains(".note_lnred {display: none !important;}", hidden);
        }
    }
}
