/*
 * Header bar bound to the main view model singleton. Its guide button builds a separate maximized,
 * non-resizable window sized from the main window, hosts the content that a ViewtourDialog
 * creates, and shows it modally. When the dialog raises its Closed callback, the host window is
 * closed through the public viewtourWindow field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for HeaderControlView.xaml
    /// </summary>
    public partial class HeaderControlView : UserControl
    {
        public Window viewtourWindow;
        public HeaderControlView()
        {
            InitializeComponent();
            this.DataContext = MainViewModel.Instance;
        }

        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void RecentHisTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void BookTitkeTextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void Fontmenu_MouseEnter(object sender, MouseEventArgs e)
        {
        }
        private void ShowGuid_Click(object sender, RoutedEventArgs e)
        {
            viewtourWindow = new Window();
            viewtourWindow.Title = "Viewtour";
            ViewtourDialog viewtourDialog = new ViewtourDialog();
            viewtourDialog.Closed += () =>
            {
                CloseViewTourWindow();
            };
            double mainWindowWidth = Application.Current.MainWindow.ActualWidth;
            double mainWindowHeight = Application.Current.MainWindow.ActualHeight;
            // CreateDialog takes the height first and the width second.
            viewtourWindow.Content = viewtourDialog.CreateDialog(mainWindowHeight, mainWindowWidth);
            viewtourWindow.WindowState = WindowState.Maximized;
            viewtourWindow.ResizeMode = ResizeMode.NoResize;
            // The minimum height is the main window's height plus 30 pixels; for a 720-pixel main
            // window it is 750.
            viewtourWindow.MinHeight = mainWindowHeight + 30;
            viewtourWindow.MinWidth = mainWindowWidth;
            viewtourWindow.ShowInTaskbar = false;
            var uri = new Uri("pack://application:,,,/Assets/ZalsaRen_Logo.ico", UriKind.RelativeOrAbsolute);
            viewtourWindow.Icon = System.Windows.Media.Imaging.BitmapFrame.Create(uri);
            // ShowDialog blocks this handler until the window closes, and each click builds a new
            // window that replaces the field.
            viewtourWindow.ShowDialog();
        }

        private void CloseViewTourWindow()
        {
            if (viewtourWindow != null)
            {
                viewtourWindow.Close();
            }
        }
    }
}
