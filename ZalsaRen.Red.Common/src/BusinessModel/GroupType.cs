namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The kind of a group of titles, stored as INT.
    /// </summary>
    public enum GroupType
    {
        /// <summary>A group of subscribed titles.</summary>
        Subscription,
        /// <summary>A group of loaned titles.</summary>
        Loan
    }
}
