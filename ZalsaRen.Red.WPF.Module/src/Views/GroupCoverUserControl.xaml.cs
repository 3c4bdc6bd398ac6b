/*
 * Code-behind for a user control whose constructor only loads the XAML-defined content; it sets no
 * data context or handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for GroupCoverUserControl.xaml
    /// </summary>
    public partial class GroupCoverUserControl : UserControl
    {
        public GroupCoverUserControl()
        {
            InitializeComponent();
        }
    }
}
