/*
 * WPF user control code-behind whose only code loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for GroupExpandControl.xaml
    /// </summary>
    public partial class GroupExpandControl : UserControl
    {
        public GroupExpandControl()
        {
            // Builds the XAML content; named elements stay null until this call completes.
            InitializeComponent();
        }
    }
}
