/*
 * Hosts the reader in a Prism region. The navigation parameters choose the publication and the
 * record, and the view model opens the record in the WebBrowser. Each LoadCompleted has the page
 * script draw highlights and, once, scroll to a pending target annotation. Calls from the page
 * script arrive through JsObject, are posted to the dispatcher and open a ContentContextMenu made
 * afresh for each selection or highlight click. Copy, legal definition and share are handled here;
 * every other menu action goes to the view model with its annotation JSON, and share renders the
 * selected HTML to a PDF for printing or saving.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.Regions;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.JsonConvertEntity;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Reads a title: the TOC, index and annotation tabs beside the document, whose page script
    /// reports selections and highlight clicks to a JsObject; the annotation popup, copy, legal
    /// definition and share act on them.
    /// </summary>
    public partial class ContentPage : UserControl, INavigationAware, IRegionMemberLifetime
    {
        /// <summary>
        /// Only the newest popup is kept; each ShowContextMenu replaces it, and the menu actions
        /// close whichever one is current.
        /// </summary>
        private ContentContextMenu contextMenu;

        /// <summary>
        /// Builds the page with its view model and the page script's callback.
        /// </summary>
        public ContentPage()
        {
            InitializeComponent();
            DataContext = new ContentPageViewModel();
            // The callback is set at construction, before any document loads, so the script of the
            // first page can already call it.
            browser.ObjectForScripting = new JsObject(OnPageNotify);
        }

        private ContentPageViewModel ViewModel
        {
            get { return DataContext as ContentPageViewModel; }
        }

        /// <summary>
        /// False: every navigation here builds the page afresh.
        /// </summary>
        public bool KeepAlive
        {
            get { return false; }
        }

        /// <summary>
        /// The shown page takes a navigation to another document or title.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism run OnNavigatedTo again on this same instance, with the
            // new parameters, instead of making a new page.
            return true;
        }

        /// <summary>
        /// Opens the title of "publicationviewModel", or of the "navigationRecord"'s book when that
        /// is null, at the record's document or annotation.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var record = navigationContext.Parameters["navigationRecord"] as NavigationRecord;
            // Without "publicationviewModel", "navigationRecord" must be present, because its
            // BookId picks the title.
            var publication = navigationContext.Parameters["publicationviewModel"] as PublicationViewModel ?? FindPublication(record.BookId);
            // Book info is set before Open, with an empty string in place of a null DPSI.
            HtmlTools.SetBookInfo(publication.BookId, publication.CountryCode, false, publication.DPSI ?? string.Empty, publication.IsCT);
            MainViewModel.Instance.PublicationSettingViewModelInstance.SetZoomItemViewState(true);
            ViewModel.Publication = publication;
            ViewModel.Open(publication.BookId, record);
        }

        /// <summary>
        /// Zooming is only offered on this page.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            MainViewModel.Instance.PublicationSettingViewModelInstance.SetZoomItemViewState(false);
        }

        private static PublicationViewModel FindPublication(int bookId)
        {
            var listed = MainViewModel.Instance.PublicationsPageViewModelInstance.Publications;
            // The listed instance is preferred; when the list is null or lacks the book, the
            // offline copy is wrapped, and a book in neither makes First throw
            // InvalidOperationException.
            return (listed == null ? null : listed.FirstOrDefault(p => p.BookId == bookId))
                ?? new PublicationViewModel(PublicationUtil.Instance.GetPublicationOffline().First(p => p.BookId == bookId));
        }

        /// <summary>
        /// Draws the document's highlights, then scrolls to the annotation gone to and, for a note
        /// or tag asked from the navigator, opens its editor.
        /// </summary>
        private void Browser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // Runs on every document load and draws the highlights before any scroll to a target.
            browser.InvokeScript("drawAnnotations", ViewModel.GetHighlightsJson());
            var target = ViewModel.TargetAnnotation;
            if (target == null)
            {
                return;
            }
            // The target is cleared before use, so later loads of other documents do not scroll or
            // open an editor again.
            ViewModel.TargetAnnotation = null;
            browser.InvokeScript("scrollToAnnotation", target.AnnotationCode.ToString());
            if (ViewModel.TargetType == NavigationType.AddNote || ViewModel.TargetType == NavigationType.AddTag)
            {
                if (ViewModel.TargetType == NavigationType.AddNote)
                {
                    // Only AddNote changes the annotation's Type, here to Note; AddTag keeps the
                    // type it had.
                    target.Type = AnnotationType.Note;
                }
                ViewModel.SelectAnnotation(target.AnnotationCode.ToString());
                // The point is the browser's top-left corner, which ShowContextMenu translates;
                // false opens the editor at once instead of the menu.
                ShowContextMenu(new Point(), target, false);
            }
        }

        /// <summary>
        /// "select": value1 the text, value2 its HTML, value3 "x,y,start,end" (the mouse point in
        /// the browser and the offsets in the document's text). "highlight": value1 the annotation
        /// code, value2 and value3 the mouse point. Handled once the page's script call returns.
        /// </summary>
        private void OnPageNotify(JsData data)
        {
            if (data != null)
            {
                // BeginInvoke moves the handling onto the UI thread; null data is dropped.
                Dispatcher.BeginInvoke(new Action(() => HandlePageNotify(data)));
            }
        }

        private void HandlePageNotify(JsData data)
        {
            if (data.type == "select")
            {
                // For value3 "120,340,15,42", the point comes from "120" and "340" and the range
                // is 15 to 42, parsed with the invariant culture; fewer than four parts throw
                // IndexOutOfRangeException, and a non-number throws FormatException.
                var values = data.value3.Split(',');
                ViewModel.Select(data.value1, data.value2, int.Parse(values[2], CultureInfo.InvariantCulture), int.Parse(values[3], CultureInfo.InvariantCulture));
                ShowContextMenu(HtmlTools.ConvertToPoint(values[0], values[1]), null, false);
            }
            else if (data.type == "highlight")
            {
                var annotation = ViewModel.SelectAnnotation(data.value1);
                // A code that SelectAnnotation cannot resolve gives null, and the click opens
                // nothing.
                if (annotation != null)
                {
                    ShowContextMenu(HtmlTools.ConvertToPoint(data.value2, data.value3), annotation, true);
                }
            }
        }

        /// <summary>
        /// Opens a new annotation popup: the menu for a selection, or for an annotation its menu
        /// (isShowMenu) or at once its editor.
        /// </summary>
        private void ShowContextMenu(Point pointInBrowser, Annotation annotation, bool isShowMenu)
        {
            var mainWindow = Application.Current.MainWindow;
            // Both points are turned into main-window coordinates; paddingLeft is the X of the
            // browser's left edge there, for example 250 when the browser starts 250 units right
            // of the window's edge.
            var point = browser.TranslatePoint(pointInBrowser, mainWindow);
            var paddingLeft = browser.TranslatePoint(new Point(), mainWindow).X;
            var annotationViewModel = new AnnotationViewModel();
            // Both tag events only refresh the page's tag list; their arguments are not read.
            annotationViewModel.UpdateTagCollection += (tagItem, tagEdit) => ViewModel.RefreshTags();
            annotationViewModel.SortTagCollection += (tagId, direction) => ViewModel.RefreshTags();
            // Every call makes a new popup for the current book, with its own AnnotationViewModel.
            contextMenu = new ContentContextMenu(ViewModel.BookId);
            contextMenu.DataContext = annotationViewModel;
            contextMenu.ContextMenuClick += OnContextMenuClick;
            if (annotation == null)
            {
                contextMenu.Show(point, paddingLeft, true);
            }
            else
            {
                contextMenu.EditAnnotationDialogShow(annotation, point, paddingLeft, isShowMenu);
            }
        }

        private void OnContextMenuClick(ContextMenuStatue statue, AnnotationJson annotationJson)
        {
            switch (statue)
            {
                // Copy, legal definition and share close the popup here; the last two close it
                // before their own window or menu opens.
                case ContextMenuStatue.Copy:
                    // Copies the text from the last Select call.
                    HtmlTools.Copy(ViewModel.SelectedText);
                    contextMenu.Close();
                    break;
                case ContextMenuStatue.LegalDefine:
                    contextMenu.Close();
                    ShowLegalDefinition();
                    break;
                case ContextMenuStatue.Share:
                    contextMenu.Close();
                    ShowShareMenu();
                    break;
                default:
                    // Every other action goes to the view model with its annotation JSON, and the
                    // popup stays open.
                    ViewModel.ApplyAnnotationChange(statue, annotationJson);
                    break;
            }
        }

        private void ShowLegalDefinition()
        {
            // The HTML is fetched first and handed to the browser only once the window has loaded.
            var html = ViewModel.GetLegalDefinitionHtml(ViewModel.SelectedText);
            var definitionBrowser = new WebBrowser();
            var window = new Window
            {
                Title = ViewModel.SelectedText,
                Content = definitionBrowser,
                Width = 420,
                Height = 320,
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                ShowInTaskbar = false
            };
            window.Loaded += (s, e) => definitionBrowser.NavigateToString(html);
            // The window is modeless and owned by the main window, so it closes with the main
            // window, and several definitions can be open at once.
            window.Show();
        }

        /// <summary>
        /// Share offers print and save as PDF of the selection.
        /// </summary>
        private void ShowShareMenu()
        {
            var print = new MenuItem { Header = Properties.Resources.PrintTitle };
            print.Click += PrintSelection;
            var save = new MenuItem { Header = Properties.Resources.SaveAsPDFTitile };
            save.Click += SaveSelectionAsPdf;
            // The menu is attached to no element, so setting IsOpen opens it at the mouse pointer.
            var menu = new ContextMenu { Placement = PlacementMode.MousePoint };
            menu.Items.Add(print);
            menu.Items.Add(save);
            menu.IsOpen = true;
        }

        private Task<string> GetShareHtml()
        {
            // The shared HTML comes from HtmlTools.GetSelectHtml rather than the view model's
            // SelectedText, together with the publication's image.
            return SharingTools.GetShareHtmlString(HtmlTools.GetSelectHtml(), string.Empty, ViewModel.Publication.ImageBase64String, true, true);
        }

        private async void PrintSelection(object sender, RoutedEventArgs e)
        {
            string content = await GetShareHtml();
            string localDataFolder = Path.Combine(GlobalAccess.DirectoryService.GetAppRootPath(), ConstantString.LocalDataFolder);
            // CreateDirectory does nothing when the folder exists; every print writes to the same
            // path under it.
            Directory.CreateDirectory(localDataFolder);
            string pdfFilePath = Path.Combine(localDataFolder, ConstantString.TemplePDFFileName);
            await SharingTools.SaveAsPdf(content, ViewModel.Publication.Title, pdfFilePath, ViewModel.Publication.CurrencyDate);
            PDFPrintWindow printWindow = new PDFPrintWindow(pdfFilePath);
            printWindow.Owner = Application.Current.MainWindow;
            // Manual placement makes the fixed Left and Top apply; ShowDialog then blocks until
            // the print window closes.
            printWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            printWindow.ShowInTaskbar = false;
            printWindow.Left = 400;
            printWindow.Top = 100;
            printWindow.ShowDialog();
        }

        private async void SaveSelectionAsPdf(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = "ZalsaRen_Document";
            dialog.Filter = @"PDF Documents|*.pdf";
            dialog.DefaultExt = ".pdf";
            // ShowDialog returns a bool?; a cancelled or closed dialog gives false, and then
            // nothing is built or written.
            if (dialog.ShowDialog() == true)
            {
                string content = await GetShareHtml();
                await SharingTools.SaveAsPdf(content, ViewModel.Publication.Title, dialog.FileName, ViewModel.Publication.CurrencyDate);
            }
        }

        private void History_Click(object sender, RoutedEventArgs e)
        {
            var history = new HistoryDialog();
            history.HistoryItemClick += item => ViewModel.HistoryItemClick(item);
            history.Show();
        }

        private void HelpScreen_Click(object sender, RoutedEventArgs e)
        {
            Window helpTipsWindow = new Window();
            helpTipsWindow.Title = "HelpTips";
            HelpScreenDialog helpScreenDialog = new HelpScreenDialog();
            helpTipsWindow.WindowState = WindowState.Maximized;
            helpTipsWindow.ResizeMode = ResizeMode.NoResize;
            // The window is maximized, fixed in size and topmost, and at least as large as the
            // main window is now.
            helpTipsWindow.MinHeight = Application.Current.MainWindow.ActualHeight;
            helpTipsWindow.MinWidth = Application.Current.MainWindow.ActualWidth;
            helpTipsWindow.ShowInTaskbar = false;
            helpTipsWindow.Content = helpScreenDialog.CreateDialog(0, Application.Current.MainWindow.ActualWidth, Application.Current.MainWindow.ActualHeight);
            Uri iconUri = new Uri("pack://application:,,,/Assets/ZalsaRen_Logo.ico", UriKind.RelativeOrAbsolute);
            helpTipsWindow.Icon = BitmapFrame.Create(iconUri);
            helpTipsWindow.Topmost = true;
            helpTipsWindow.Show();
        }
    }
}
