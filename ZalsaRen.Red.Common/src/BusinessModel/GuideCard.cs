namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A guide card named in an update of a title.
    /// </summary>
    public class GuideCard
    {
        /// <summary>The guide card name.</summary>
        public string Name { get; set; }
    }
}
