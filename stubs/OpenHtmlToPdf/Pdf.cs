// Stand-in for the HTML-to-PDF renderer, which no registry serves. It keeps only the members the module calls.
namespace OpenHtmlToPdf
{
    /// <summary>
    /// Entry point: starts a document from an HTML string.
    /// </summary>
    public static class Pdf
    {
        /// <summary>
        /// Starts a document whose content is the given HTML.
        /// </summary>
        /// <param name="html">The HTML to render.</param>
        /// <returns>A document that takes settings and renders with <see cref="PdfDocument.Content"/>.</returns>
        public static PdfDocument From(string html)
        {
            return new PdfDocument(html);
        }
    }
}
