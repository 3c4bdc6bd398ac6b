using System;

namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A coloured tag for annotations.
    /// </summary>
    public class AnnotationTag
    {
        /// <summary>The tag id.</summary>
        public Guid TagId { get; set; }

        /// <summary>The colour as "#rrggbb".</summary>
        public string Color { get; set; }

        /// <summary>The tag title.</summary>
        public string Title { get; set; }
    }
}
