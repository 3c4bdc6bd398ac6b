namespace ZalsaRen.Red.WPF.Module.Infrastructure
{
    /// <summary>
    /// Declaration of region location
    /// </summary>
   public class RegionNames
    {
        /// <summary>
        /// Main region
        /// </summary>
        public const string MainRegion = "MainRegion";
        /// <summary>
        /// Contain header control
        /// </summary>
        public const string TopRegion = "TopRegion";
        /// <summary>
        /// Bottom region
        /// </summary>
        public const string BottomRegion = "BottomRegion";  

    }
}
