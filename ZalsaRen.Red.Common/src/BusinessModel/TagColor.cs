namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A colour a tag may take.
    /// </summary>
    public class TagColor
    {
        /// <summary>The colour as "#rrggbb".</summary>
        public string ColorValue { get; set; }
    }
}
