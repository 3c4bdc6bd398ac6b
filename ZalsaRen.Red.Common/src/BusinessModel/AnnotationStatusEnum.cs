namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// Whether an annotation is still tied to a document location.
    /// </summary>
    public enum AnnotationStatusEnum
    {
        /// <summary>Tied to its document location.</summary>
        Normal,
        /// <summary>No longer tied to a document location.</summary>
        Orphan
    }
}
