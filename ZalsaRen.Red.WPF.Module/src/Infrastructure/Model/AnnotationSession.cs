/*
 * Holds the range and content of one annotation. The range has start and end XPaths, offsets,
 * document ids, file names and level ids. The content is the TOC id, note text, highlighted text,
 * tag ids and annotation type.
 */
using ZalsaRen.Red.Common.BusinessModel;
using System;
using System.Collections.Generic;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    /// <summary>
    /// annotation session object
    /// </summary>
    public class AnnotationSession
    {
        public bool IsStartModify { get; set; } = false;

        public bool IsEndModify { get; set; } = false;

        public string Id { get; set; }

        public string StartXpath { get; set; }

        public string EndXpath { get; set; }

        public int StartOffset { get; set; }

        public int EndOffset { get; set; }

        public string StartDocId { get; set; }

        public string EndDocId { get; set; }

        public string TocId { get; set; }

        public string StartFileName { get; set; }

        public string EndFileName { get; set; }

        public string StartLevelId { get; set; }

        public string EndLevelId { get; set; }

        public string NoteInput { get; set; }

        public string HighlightText { get; set; }

        /// <summary>
        /// This list is not initialised, so it stays null until assigned.
        /// </summary>
        public List<Guid> AttachedTags { get; set; }

        public AnnotationType Type { get; set; }

    }
}
