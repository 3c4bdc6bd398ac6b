/*
 * Describes one index menu entry: title, file name, index text, and whether it is a header row.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    /// <summary>
    /// index menu item
    /// </summary>
    public class IndexMenuItem
    {
        public string Title { get; set; }

        public string FileName { get; set; }

        public bool IsHeader { get; set; }

        public string Index { get; set; }
    }
}
