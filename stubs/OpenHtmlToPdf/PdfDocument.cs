// Stand-in for the HTML-to-PDF renderer, which no registry serves. It keeps only the members the module calls and
// renders the HTML as plain text: tags are dropped, block elements start new lines, and the lines are set in
// Helvetica on A4 pages with the header and footer settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace OpenHtmlToPdf
{
    /// <summary>
    /// An HTML document with its settings, rendered to PDF by <see cref="Content"/>.
    /// </summary>
    public sealed class PdfDocument
    {
        private const double PageWidth = 595.28;
        private const double PageHeight = 841.89;
        private const double BodyFontSize = 11;
        private const double Leading = 14;

        // Helvetica glyph widths (1/1000 em) for the characters 32 to 126.
        private static readonly int[] AsciiWidths =
        {
            278, 278, 355, 556, 556, 889, 667, 191, 333, 333, 389, 584, 278, 333, 278, 278,
            556, 556, 556, 556, 556, 556, 556, 556, 556, 556, 278, 278, 584, 584, 584, 556,
            1015, 667, 667, 722, 722, 667, 611, 778, 722, 278, 500, 667, 556, 833, 722, 778,
            667, 778, 722, 667, 611, 722, 667, 944, 667, 667, 611, 278, 278, 278, 469, 556,
            333, 556, 556, 500, 556, 556, 278, 556, 556, 222, 222, 500, 222, 833, 556, 556,
            556, 556, 333, 500, 278, 556, 500, 722, 500, 500, 500, 334, 260, 334, 584
        };

        // Characters that WinAnsiEncoding places at 0x80-0x9F.
        private static readonly Dictionary<char, byte> WinAnsiExtras = new Dictionary<char, byte>
        {
            { '\u20AC', 0x80 }, { '\u201A', 0x82 }, { '\u0192', 0x83 }, { '\u201E', 0x84 }, { '\u2026', 0x85 },
            { '\u2020', 0x86 }, { '\u2021', 0x87 }, { '\u02C6', 0x88 }, { '\u2030', 0x89 }, { '\u0160', 0x8A },
            { '\u2039', 0x8B }, { '\u0152', 0x8C }, { '\u017D', 0x8E }, { '\u2018', 0x91 }, { '\u2019', 0x92 },
            { '\u201C', 0x93 }, { '\u201D', 0x94 }, { '\u2022', 0x95 }, { '\u2013', 0x96 }, { '\u2014', 0x97 },
            { '\u02DC', 0x98 }, { '\u2122', 0x99 }, { '\u0161', 0x9A }, { '\u203A', 0x9B }, { '\u0153', 0x9C },
            { '\u017E', 0x9E }, { '\u0178', 0x9F }, { '\u25CF', 0x95 }
        };

        private readonly string html;
        private readonly Dictionary<string, string> globalSettings = new Dictionary<string, string>();
        private readonly Dictionary<string, string> objectSettings = new Dictionary<string, string>();

        internal PdfDocument(string html)
        {
            this.html = html ?? string.Empty;
        }

        /// <summary>
        /// Sets a document-wide setting; "margin.top", "margin.bottom", "margin.left" and "margin.right" (such as
        /// "2cm", "15mm", "1in" or "36pt") shape the page. Other keys are kept and have no effect.
        /// </summary>
        /// <returns>This document.</returns>
        public PdfDocument WithGlobalSetting(string key, string value)
        {
            // This stub reads back only the four margin keys; the real library hands every global
            // setting to wkhtmltopdf, so keys such as "size.paperSize" or "orientation" change the
            // output there.
            globalSettings[key] = value;
            return this;
        }

        /// <summary>
        /// Sets a page setting; "header.*" and "footer.*" with "left", "center", "right" (text, where "[page]"
        /// and "[topage]" become the page number and the page count), "fontSize" and "spacing" (mm) are drawn.
        /// Other keys are kept and have no effect.
        /// </summary>
        /// <returns>This document.</returns>
        public PdfDocument WithObjectSetting(string key, string value)
        {
            // This stub draws only the header and footer keys; the real library passes each object
            // setting to wkhtmltopdf, which also honours load and web settings such as
            // "web.defaultEncoding".
            objectSettings[key] = value;
            return this;
        }

        /// <summary>
        /// Renders the document and returns the bytes of the PDF file.
        /// </summary>
        public byte[] Content()
        {
            // This stub lays out the text only, always on A4 in Helvetica; the real Content has
            // wkhtmltopdf render the HTML with its CSS, images and tables.
            double top = Length("margin.top", 10), bottom = Length("margin.bottom", 10);
            double left = Length("margin.left", 10), right = Length("margin.right", 10);
            List<string> lines = new List<string>();
            foreach (string paragraph in ToText(html).Split('\n'))
            {
                Wrap(paragraph, PageWidth - left - right, lines);
            }
            int perPage = Math.Max(1, (int)((PageHeight - top - bottom) / Leading));
            int pageCount = Math.Max(1, (lines.Count + perPage - 1) / perPage);
            List<string> streams = new List<string>();
            for (int page = 0; page < pageCount; page++)
            {
                StringBuilder content = new StringBuilder();
                double y = PageHeight - top - BodyFontSize;
                for (int i = page * perPage; i < Math.Min(lines.Count, (page + 1) * perPage); i++, y -= Leading)
                {
                    TextAt(content, lines[i], BodyFontSize, left, y);
                }
                double headerY = PageHeight - top + Setting("header.spacing", 0) * 72 / 25.4;
                double footerY = bottom - Setting("footer.spacing", 0) * 72 / 25.4 - Setting("footer.fontSize", 12);
                Band(content, "header", Math.Min(headerY, PageHeight - 20), left, right, page + 1, pageCount);
                Band(content, "footer", Math.Max(footerY, 10), left, right, page + 1, pageCount);
                streams.Add(content.ToString());
            }
            return Write(streams);
        }

        /// <summary>
        /// Turns HTML into plain text: head, style and script are dropped, block tags become line breaks and
        /// entities are decoded.
        /// </summary>
        private static string ToText(string source)
        {
            string text = Regex.Replace(source, @"<!--.*?-->|<(head|style|script)\b.*?</\1\s*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(br|hr|/?p|/?div|/?tr|/?li|/?h[1-6]|/?table|/?ul|/?ol|/?blockquote)\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<span[^>]*display\s*:\s*block[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</(t[dh]|span)\s*>", " ", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", string.Empty));
            List<string> result = new List<string>();
            foreach (string line in text.Replace("\r", string.Empty).Split('\n'))
            {
                string trimmed = Regex.Replace(line, @"[ \t\u00A0]+", " ").Trim();
                if (trimmed.Length > 0)
                {
                    result.Add(trimmed);
                }
            }
            return string.Join("\n", result);
        }

        private static void Wrap(string paragraph, double width, List<string> lines)
        {
            string line = string.Empty;
            foreach (string word in paragraph.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && Width(candidate, BodyFontSize) > width)
                {
                    lines.Add(line);
                    candidate = word;
                }
                // A single word wider than the line is cut into pieces that fit.
                while (Width(candidate, BodyFontSize) > width && candidate.Length > 1)
                {
                    int cut = candidate.Length - 1;
                    while (cut > 1 && Width(candidate.Substring(0, cut), BodyFontSize) > width)
                    {
                        cut--;
                    }
                    lines.Add(candidate.Substring(0, cut));
                    candidate = candidate.Substring(cut);
                }
                line = candidate;
            }
            lines.Add(line);
        }

        private static double Width(string text, double fontSize)
        {
            double units = 0;
            foreach (char c in text)
            {
                units += c >= 32 && c <= 126 ? AsciiWidths[c - 32] : 556;
            }
            return units * fontSize / 1000;
        }

        private void Band(StringBuilder content, string band, double y, double left, double right, int page, int pageCount)
        {
            double size = Setting(band + ".fontSize", 12);
            foreach (string position in new[] { "left", "center", "right" })
            {
                string text;
                if (!objectSettings.TryGetValue(band + "." + position, out text) || string.IsNullOrEmpty(text))
                {
                    continue;
                }
                // This stub fills in only [page] and [topage]; wkhtmltopdf also replaces other
                // header and footer variables, such as [date] and [title].
                text = text.Replace("[page]", page.ToString(CultureInfo.InvariantCulture))
                           .Replace("[topage]", pageCount.ToString(CultureInfo.InvariantCulture));
                double width = Width(text, size);
                double x = position == "left" ? left
                    : position == "center" ? (PageWidth - width) / 2
                    : PageWidth - right - width;
                TextAt(content, text, size, x, y);
            }
        }

        private static void TextAt(StringBuilder content, string text, double size, double x, double y)
        {
            content.Append("BT /F1 ").Append(Number(size)).Append(" Tf ")
                   .Append(Number(x)).Append(' ').Append(Number(y)).Append(" Td (");
            foreach (char c in text)
            {
                // A character outside WinAnsi becomes '?' here, while wkhtmltopdf embeds fonts and
                // keeps text in other scripts.
                char mapped = ToWinAnsi(c);
                if (mapped == '(' || mapped == ')' || mapped == '\\')
                {
                    content.Append('\\');
                }
                content.Append(mapped);
            }
            content.Append(") Tj ET\n");
        }

        private static char ToWinAnsi(char c)
        {
            byte code;
            if (WinAnsiExtras.TryGetValue(c, out code))
            {
                return (char)code;
            }
            return (c >= 32 && c <= 126) || (c >= 160 && c <= 255) ? c : '?';
        }

        private double Length(string key, double defaultMillimetres)
        {
            string value;
            if (!globalSettings.TryGetValue(key, out value))
            {
                return defaultMillimetres * 72 / 25.4;
            }
            Match match = Regex.Match(value ?? string.Empty, @"^\s*([0-9.]+)\s*(cm|mm|in|pt)?\s*$");
            if (!match.Success)
            {
                return defaultMillimetres * 72 / 25.4;
            }
            double number = double.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (match.Groups[2].Value)
            {
                case "cm": return number * 72 / 2.54;
                case "in": return number * 72;
                case "pt": return number;
                default: return number * 72 / 25.4;
            }
        }

        private double Setting(string key, double defaultValue)
        {
            string value;
            double number;
            return objectSettings.TryGetValue(key, out value)
                && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : defaultValue;
        }

        private static string Number(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes catalog, page tree, font, one page and one content stream per page, the cross-reference table
        /// and the trailer.
        /// </summary>
        private static byte[] Write(List<string> streams)
        {
            MemoryStream output = new MemoryStream();
            List<long> offsets = new List<long>();
            int pageCount = streams.Count;
            StringBuilder kids = new StringBuilder();
            for (int i = 0; i < pageCount; i++)
            {
                kids.Append(4 + i * 2).Append(" 0 R ");
            }
            Append(output, "%PDF-1.4\n%\u00E2\u00E3\u00CF\u00D3\n");
            AddObject(output, offsets, "<< /Type /Catalog /Pages 2 0 R >>");
            AddObject(output, offsets, "<< /Type /Pages /Kids [" + kids.ToString().TrimEnd() + "] /Count " + pageCount + " >>");
            AddObject(output, offsets, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < pageCount; i++)
            {
                AddObject(output, offsets, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + Number(PageWidth) + " " + Number(PageHeight)
                    + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + i * 2) + " 0 R >>");
                AddObject(output, offsets, "<< /Length " + streams[i].Length + " >>\nstream\n" + streams[i] + "endstream");
            }
            long xref = output.Length;
            StringBuilder table = new StringBuilder();
            table.Append("xref\n0 ").Append(offsets.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (long offset in offsets)
            {
                table.Append(offset.ToString("0000000000", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
            }
            table.Append("trailer\n<< /Size ").Append(offsets.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n")
                 .Append(xref.ToString(CultureInfo.InvariantCulture)).Append("\n%%EOF\n");
            Append(output, table.ToString());
            return output.ToArray();
        }

        private static void AddObject(MemoryStream output, List<long> offsets, string body)
        {
            offsets.Add(output.Length);
            Append(output, offsets.Count + " 0 obj\n" + body + "\nendobj\n");
        }

        // Every character is already a single byte (WinAnsi), so each char is written as its low byte.
        private static void Append(MemoryStream output, string text)
        {
            foreach (char c in text)
            {
                output.WriteByte((byte)c);
            }
        }
    }
}
