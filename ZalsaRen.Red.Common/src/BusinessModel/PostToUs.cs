namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A postal address.
    /// </summary>
    public class PostToUs
    {
        /// <summary>The first line.</summary>
        public string Title { get; set; }

        /// <summary>The remaining lines.</summary>
        public string Content { get; set; }
    }
}
