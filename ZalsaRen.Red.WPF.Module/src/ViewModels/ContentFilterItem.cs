/*
 * Holds a single display name for a content filter entry.
 */
namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    public class ContentFilterItem
    {
        public string Name { get; set; }
    }
}
