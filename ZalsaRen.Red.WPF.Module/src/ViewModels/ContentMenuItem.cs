/*
 * Pairs a display name with a label id for a menu entry.
 */
namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    public class ContentMenuItem
    {
        public string Name { set; get; }

        public string LabelId { set; get; }
    }
}
