using System.Windows.Controls;

namespace ZalsaRen.Red.WPF.Module.Controls
{
    /// <summary>
    /// A button of the content context menu. It is a plain Button with the Button style; its glyph or text is
    /// its Content.
    /// </summary>
    public class FontButton : Button
    {
    }
}
