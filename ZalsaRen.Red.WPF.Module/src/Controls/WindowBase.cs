using System.Windows;

namespace ZalsaRen.Red.WPF.Module.Controls
{
    /// <summary>
    /// Base of the module's own windows. It has no XAML of its own, so a window's XAML file can use it as its
    /// root element.
    /// </summary>
    public class WindowBase : Window
    {
        /// <summary>
        /// Opens centred on the owner; a window's XAML may set another start location.
        /// </summary>
        public WindowBase()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
