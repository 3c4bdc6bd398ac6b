using System;
using System.Diagnostics;
using System.Windows;

namespace ZalsaRen.Red.WPF.Module.Controls
{
    /// <summary>
    /// Shows a PDF file in a browser and prints it through the program Windows has registered to print PDF files.
    /// </summary>
    public partial class PDFPrintWindow : WindowBase
    {
        private readonly string pdfFilePath;

        /// <summary>
        /// Opens the window on the given PDF file.
        /// </summary>
        /// <param name="path">Full path of the PDF file.</param>
        public PDFPrintWindow(string path)
        {
            InitializeComponent();
            pdfFilePath = path;
            browser.Navigate(new Uri(path));
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            // The "print" verb sends the file to the default printer without opening the printing program's window.
            Process.Start(new ProcessStartInfo(pdfFilePath)
            {
                Verb = "print",
                UseShellExecute = true,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden
            });
            Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
