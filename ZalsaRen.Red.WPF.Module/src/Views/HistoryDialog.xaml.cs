/*
 * Recent-history panel with its own HistoryViewModel that shows itself in a sliding popup and
 * reports a picked RecentHistoryItem through HistoryItemClick. Show must run before a selection
 * can close the popup, since Show creates the Popup that the selection handler closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for HistoryDialog.xaml
    /// </summary>
    public partial class HistoryDialog : UserControl
    {
        public event HistoryItemClickDelegate HistoryItemClick;
        public delegate void HistoryItemClickDelegate(RecentHistoryItem item);
        private Popup popup;

        public HistoryDialog()
        {
            InitializeComponent();
            this.DataContext = new HistoryViewModel();
        }

        public void Show()
        {
            // Each call wraps this control in a new Popup and keeps it in the field, so later
            // selections close the latest one.
            popup = new Popup
            {
                Child = this,
            };
            popup.AllowsTransparency = true;
            popup.PopupAnimation = PopupAnimation.Slide;
            popup.Placement = PlacementMode.RelativePoint;
            // With a 1280-pixel main window the popup is offset 980 pixels horizontally; StaysOpen
            // false closes it on a click outside.
            popup.HorizontalOffset = Application.Current.MainWindow.ActualWidth - 300;
            popup.StaysOpen = false;
            popup.IsOpen = true;
            this.Height = Application.Current.MainWindow.ActualHeight - 33;
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            var historyItem = e.AddedItems[0] as RecentHistoryItem;
            if (historyItem == null)
            {
                return;
            }
            if (HistoryItemClick != null)
            {
                HistoryItemClick(historyItem);
                popup.IsOpen = false;
            }
        }
    }
}
