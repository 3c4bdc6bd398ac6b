/*
 * Holds the three tab labels as string constants, which the compiler copies into every use.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    /// <summary>
    /// content tab class
    /// </summary>
    public class ContentTab
    {
        public const string Content = "Contents";

        public const string Index = "Index";

        public const string AnnotationNavigator = "Annotations";        
    }
}
