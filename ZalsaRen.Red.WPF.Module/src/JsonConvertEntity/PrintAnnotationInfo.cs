/*
 * Property bag for one annotation's printable details: book and document titles, orphan flag,
 * category tags, highlighted text, optional note text, and an update time already held as a
 * string.
 */
using ZalsaRen.Red.Common.BusinessModel;
using System.Collections.Generic;

namespace ZalsaRen.Red.WPF.Module.JsonConvertEntity
{
    public class PrintAnnotationInfo
    {
        public string BookTitle { get; set; }

        public string FullDocumentTitle { get; set; }

        public bool IsOrphan { get; set; }

        public List<AnnotationTag> CategoryTags { get; set; }

        public string HighlightText { get; set; }

        public bool IsNote { get; set; }

        public string NoteText { get; set; }
        
        public string UpdatedTime { get; set; }      
    }      
}
