/*
 * Code-behind for the FAQ window, a WindowBase subclass whose constructor only loads its XAML and
 * adds no logic of its own.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection.Emit;
using ZalsaRen.Red.WPF.Module.Controls;
using System.Windows;
using System.Windows.Controls;

namespace ZalsaRen.Red.WPF.Module.Views.Settings
{
    /// <summary>
    /// Interaction logic for FAQ.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class FAQ : WindowBase
    {
        public FAQ()
        {
            InitializeComponent();
        }


    }
}
