namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The outcome of a request to the content service.
    /// </summary>
    public enum RequestStatusEnum
    {
        /// <summary>The request succeeded.</summary>
        Success,
        /// <summary>The session is no longer valid.</summary>
        Expired,
        /// <summary>The request failed for any other reason.</summary>
        Failed
    }
}
