using System;
using System.IO;
using System.Linq;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// The legal dictionary shipped with a title as dictionary.json (Term, Definition) in its
    /// unpacked folder.
    /// </summary>
    public class DictionaryUtil : AppServiceBase<DictionaryUtil>
    {
        private const string DictionaryFileName = "dictionary.json";

        /// <summary>
        /// Whether the dictionary of a title is on this device.
        /// </summary>
        public static bool IsDictionaryDownloaded(int bookId)
        {
            return File.Exists(PublicationContentUtil.GetPublicationFile(bookId, DictionaryFileName));
        }

        /// <summary>
        /// The definition of a term in a title's dictionary, matched ignoring case and surrounding
        /// spaces; null when the title has no dictionary or the term is not in it.
        /// </summary>
        public static string GetDefinition(int bookId, string term)
        {
            var key = (term ?? string.Empty).Trim();
            var entries = PublicationContentUtil.ReadJsonList<DictionaryEntry>(bookId, DictionaryFileName);
            var entry = entries?.FirstOrDefault(e => string.Equals((e.Term ?? string.Empty).Trim(), key, StringComparison.OrdinalIgnoreCase));
            return key.Length == 0 ? null : entry?.Definition;
        }
    }
}
