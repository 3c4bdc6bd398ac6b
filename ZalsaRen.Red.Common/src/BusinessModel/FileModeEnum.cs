namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// How IDirectory.OpenFile opens a file.
    /// </summary>
    public enum FileModeEnum
    {
        /// <summary>Create or overwrite.</summary>
        Create,
        /// <summary>Open for reading.</summary>
        Read,
        /// <summary>Open for appending.</summary>
        Append
    }
}
