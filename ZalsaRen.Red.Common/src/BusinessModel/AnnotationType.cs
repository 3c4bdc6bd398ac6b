namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The kind of an annotation, also used as the filter of a search.
    /// </summary>
    public enum AnnotationType
    {
        /// <summary>Any kind (filter only).</summary>
        All,
        /// <summary>A highlight.</summary>
        Highlight,
        /// <summary>A note.</summary>
        Note,
        /// <summary>An orphan annotation (filter only).</summary>
        Orphan
    }
}
