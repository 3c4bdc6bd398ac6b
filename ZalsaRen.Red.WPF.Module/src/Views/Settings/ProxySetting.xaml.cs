/*
 * Code-behind for the ProxySetting window, a WindowBase subclass whose constructor only builds its
 * XAML-defined content through InitializeComponent; the class declares no handlers, fields or
 * other logic.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ZalsaRen.Red.WPF.Module.Controls;

using ZalsaRen.Red.WPF.Module.Properties;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.Business;
using System.Windows.Controls.Primitives;
using System.Net.Sockets;

namespace ZalsaRen.Red.WPF.Module.Views.Settings
{
    /// <summary>
    /// Interaction logic for ProxySetting.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ProxySetting : WindowBase
    {
        public ProxySetting()
        {
            InitializeComponent();
        }
    }
}
