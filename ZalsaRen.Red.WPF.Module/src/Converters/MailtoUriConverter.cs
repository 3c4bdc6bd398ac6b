using System;
using System.Globalization;
using System.Windows.Data;

namespace ZalsaRen.Red.WPF.Module.Converters
{
    /// <summary>
    /// Turns an email address into an absolute mailto: Uri for a Hyperlink's NavigateUri.
    /// An empty address gives null, so the link navigates nowhere.
    /// </summary>
    public class MailtoUriConverter : IValueConverter
    {
        /// <summary>
        /// Converts an address such as "a@b.com" to "mailto:a@b.com"; a value that already has the
        /// scheme is kept as it is.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var address = (value as string)?.Trim();
            if (string.IsNullOrEmpty(address))
            {
                return null;
            }
            return new Uri(address.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) ? address : "mailto:" + address);
        }

        /// <summary>
        /// Not used: the link is one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
