using System;
using System.Collections.Generic;

namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A highlight or note in a title.
    /// </summary>
    public class Annotation
    {
        /// <summary>The annotation id.</summary>
        public Guid AnnotationCode { get; set; }

        /// <summary>The title id.</summary>
        public int BookId { get; set; }

        /// <summary>The TOC entry it sits in.</summary>
        public int TocId { get; set; }

        /// <summary>Highlight or Note.</summary>
        public AnnotationType Type { get; set; }

        /// <summary>When it was last changed, in UTC.</summary>
        public DateTime UpdatedTime { get; set; }

        /// <summary>The note text.</summary>
        public string NoteText { get; set; }

        /// <summary>The highlighted text.</summary>
        public string HighlightText { get; set; }

        /// <summary>Ids of its tags.</summary>
        public List<Guid> CategoryTagIDs { get; set; }

        /// <summary>Its tags.</summary>
        public List<AnnotationTag> CategoryTags { get; set; }

        /// <summary>Whether it is still tied to a document location.</summary>
        public AnnotationStatusEnum Status { get; set; }

        /// <summary>The title name.</summary>
        public string BookTitle { get; set; }

        /// <summary>The guide card name.</summary>
        public string GuideCardName { get; set; }

        /// <summary>The TOC entry title.</summary>
        public string TOCTitle { get; set; }

        /// <summary>The document id where the annotation starts.</summary>
        public string StartDocId { get; set; }

        /// <summary>The xpath of the start node in that document.</summary>
        public string StartXpath { get; set; }

        /// <summary>The character offset of the start in that node.</summary>
        public int StartOffset { get; set; }

        /// <summary>The document id where the annotation ends.</summary>
        public string EndDocId { get; set; }

        /// <summary>The xpath of the end node in that document.</summary>
        public string EndXpath { get; set; }

        /// <summary>The character offset of the end in that node.</summary>
        public int EndOffset { get; set; }
    }
}
