using System.Windows;
using ZalsaRen.Red.WPF.Module.Infrastructure;

namespace ZalsaRen.Red.WPF.Module.Controls
{
    /// <summary>
    /// The application's message box: a message with OK, and for a confirmation also Cancel. OK only sets
    /// <see cref="Result"/>; whoever shows the box closes it once its own OK handler has run.
    /// </summary>
    public partial class MessageBoxRed : WindowBase
    {
        /// <summary>
        /// Builds a box of the given kind; only <see cref="NotifyType.Confirm"/> shows the Cancel button.
        /// </summary>
        /// <param name="type">Error, Info or Confirm.</param>
        /// <param name="message">The text shown.</param>
        public MessageBoxRed(NotifyType type, string message)
        {
            InitializeComponent();
            messageText.Text = message;
            btnCancel.Visibility = type == NotifyType.Confirm ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// True once OK was clicked; false when the box was cancelled or closed.
        /// </summary>
        public bool Result { get; private set; }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Runs before the handlers the caller attaches, which close the box.
            Result = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Result = false;
            Close();
        }
    }
}
