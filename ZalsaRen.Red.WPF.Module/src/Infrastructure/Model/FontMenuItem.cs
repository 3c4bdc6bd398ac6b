/*
 * Describes one font size choice: an id, a numeric size and a display description.
 */
namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    /// <summary>
    /// font menu item
    /// </summary>
    public class FontMenuItem
    {
        public int ID { get; set; }

        public double Size { get; set; }

        public string Description { get; set; }
    }
}
