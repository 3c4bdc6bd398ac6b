/*
 * Code-behind whose constructor only loads the control's XAML markup.
 */
using System.Windows.Controls;
using System.Windows;
using ZalsaRen.Red.WPF.Module.Controls;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for BookCoverUserControl.xaml
    /// </summary>
    public partial class BookCoverUserControl : UserControl
    {
        public BookCoverUserControl()
        {
            // Without this generated call, the XAML's elements and named fields are never created.
            InitializeComponent();
        }
    }
}
