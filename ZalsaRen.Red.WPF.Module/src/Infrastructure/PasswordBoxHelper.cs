using System.Windows;
using System.Windows.Controls;

namespace ZalsaRen.Red.WPF.Module.Infrastructure
{
    /// <summary>
    /// Attached properties that link a PasswordBox's Password, which WPF does not let a binding
    /// reach, with a bindable string. Set Attach to True and bind Password (two-way by default).
    /// </summary>
    public static class PasswordBoxHelper
    {
        /// <summary>
        /// The password text shared with the binding.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

        /// <summary>
        /// True makes the box copy each typed change into Password.
        /// </summary>
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(bool), typeof(PasswordBoxHelper), new PropertyMetadata(false, OnAttachChanged));

        private static readonly DependencyProperty IsUpdatingProperty = DependencyProperty.RegisterAttached(
            "IsUpdating", typeof(bool), typeof(PasswordBoxHelper));

        /// <summary>
        /// Gets the linked password.
        /// </summary>
        public static string GetPassword(DependencyObject d)
        {
            return (string)d.GetValue(PasswordProperty);
        }

        /// <summary>
        /// Sets the linked password.
        /// </summary>
        public static void SetPassword(DependencyObject d, string value)
        {
            d.SetValue(PasswordProperty, value);
        }

        /// <summary>
        /// Gets whether the box is linked.
        /// </summary>
        public static bool GetAttach(DependencyObject d)
        {
            return (bool)d.GetValue(AttachProperty);
        }

        /// <summary>
        /// Sets whether the box is linked.
        /// </summary>
        public static void SetAttach(DependencyObject d, bool value)
        {
            d.SetValue(AttachProperty, value);
        }

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A change that came from the box itself is not written back, so the caret stays put.
            if (d is PasswordBox box && !(bool)box.GetValue(IsUpdatingProperty))
            {
                box.Password = (string)e.NewValue ?? string.Empty;
            }
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PasswordBox box)
            {
                box.PasswordChanged -= PasswordChanged;
                if ((bool)e.NewValue)
                {
                    box.PasswordChanged += PasswordChanged;
                }
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            box.SetValue(IsUpdatingProperty, true);
            SetPassword(box, box.Password);
            box.SetValue(IsUpdatingProperty, false);
        }
    }
}
