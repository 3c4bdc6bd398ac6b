/*
 * Code-behind for an annotations page that turns user actions into calls on an
 * AnnotationsPageViewModel, which the constructor creates and stores as the DataContext. The
 * actions covered are the tag checkboxes, the tag edit and delete buttons, annotation list clicks,
 * the search box, the history list, the tag reorder images, and print and save. Handlers cast
 * DataContext back to that view model, so giving the control any other DataContext makes those
 * casts yield null. A click on an annotation does one of three things: shows the orphan view,
 * opens a ContentContextMenu edit popup whose callbacks feed back into the view model, or
 * navigates to ContentPage through Prism's region manager. The search box keeps the placeholder
 * "Search Annotations", which is treated as no keyword, and print and save turn the current
 * annotation collection into HTML through SharingTools and write it as a PDF.
 */
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.JsonConvertEntity;
using ZalsaRen.Red.WPF.Module.ViewModels;
using Microsoft.Practices.Prism.Regions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
namespace ZalsaRen.Red.WPF.Module.Views
{
    public partial class AnnotationsPage : UserControl
    {
        /// <summary>
        /// Holds the most recently created help window; each help click replaces this reference
        /// with a new window.
        /// </summary>
        private Window helpTipsWindow;
        /// <summary>
        /// Set to true when the edit popup opens and back to false when the popup raises
        /// EditAnnotationPopupCloseAlarm; while it is true, ListView_SelectionChanged does not
        /// navigate or open the orphan view.
        /// </summary>
        private bool IsAnnotationPopupOpen = false;

        public AnnotationsPage()
        {
            InitializeComponent();
            // The handlers below depend on this exact view model type being the DataContext.
            this.DataContext = new AnnotationsPageViewModel();
        }

        #region Edit tag
        private void EditTag(object sender, RoutedEventArgs e)
        {
            Button Btn = sender as Button;
            // The button's Tag must hold a boxed Guid; the unboxing cast throws if Tag is null or
            // holds another type.
            Guid TagID = (Guid)Btn.Tag;
            AnnotationsPageViewModel PageViewModel = this.DataContext as AnnotationsPageViewModel;
            PageViewModel.EditDialogOpen(TagID);
        }

        #endregion

        #region Delete Tag
        private void DeleteTag(object sender, RoutedEventArgs e)
        {
            Button Btn = sender as Button;
            Guid TagID = (Guid)Btn.Tag;
            AnnotationsPageViewModel PageViewModel = this.DataContext as AnnotationsPageViewModel;
            PageViewModel.DeleteTag(TagID);
        }
        #endregion

        #region Annotation taglist control
        private void AllTagClick(object sender, RoutedEventArgs e)
        {
            CheckBox CheckElement = sender as CheckBox;
            // An indeterminate (null) state is turned into false, so clicking the header while it
            // is partial unchecks every tag; Value is then safe to read.
            CheckElement.IsChecked = (!CheckElement.IsChecked.HasValue) ? false : CheckElement.IsChecked;
            AnnotationsPageViewModel PageViewModel = this.DataContext as AnnotationsPageViewModel;
            PageViewModel.CheckAllTags(CheckElement.IsChecked.Value);
        }

        private void TagClicked(object sender, RoutedEventArgs e)
        {
            AnnotationsPageViewModel PageViewModel = this.DataContext as AnnotationsPageViewModel;
            // The list is filtered for the new tag selection first, then the header checkbox is
            // recomputed from the combined tag state.
            PageViewModel.FilterData();
            ThreeStatue TagStatue = PageViewModel.GetAllTagStatue();
            SetAllTag(TagStatue);
        }

        /// <summary>
        /// Recomputes the header checkbox without refiltering the list.
        /// </summary>
        private void NoTagClick(object sender, RoutedEventArgs e)
        {
            AnnotationsPageViewModel PageViewModel = this.DataContext as AnnotationsPageViewModel;
            ThreeStatue TagStatue = PageViewModel.GetAllTagStatue();
            SetAllTag(TagStatue);
        }

        /// <summary>
        /// Maps the combined tag state to the header checkbox: All gives true, NotSure gives null
        /// (indeterminate), None gives false; any other value leaves the checkbox unchanged.
        /// </summary>
        private void SetAllTag(ThreeStatue statue)
        {
            switch (statue)
            {
                case ThreeStatue.All:
                    AllTag.IsChecked = true;
                    break;
                case ThreeStatue.NotSure:
                    AllTag.IsChecked = null;
                    break;
                case ThreeStatue.None:
                    AllTag.IsChecked = false;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Annotation list control
        /// <summary>
        /// Switches the page to the orphan view only by setting view-model properties; no
        /// navigation happens. The annotation may be null when reached from the else branches
        /// below.
        /// </summary>
        private void OpenOrphanPage(Annotation annotation)
        {
            AnnotationsPageViewModel viewModel = this.DataContext as AnnotationsPageViewModel;
            viewModel.OrphanAnnotation = annotation;
            viewModel.IsOrphanPageVisible = Visibility.Visible;
            viewModel.AnnotationPageTitle = "Orphaned Annotation";
        }

        /// <summary>
        /// Each call builds a new popup and AnnotationViewModel. Tag updates and sort requests
        /// raised in the popup are forwarded to the page view model, and menu clicks go to
        /// OnContextMenuClick. The lambdas capture the page view model as it was at the time of the
        /// call.
        /// </summary>
        private void EditAnnotation(Annotation annotation, Point contentMenuPosition)
        {
            double ContentMenuWidth = 368d;
            IsAnnotationPopupOpen = true;
            AnnotationsPageViewModel model = this.DataContext as AnnotationsPageViewModel;
            ContentContextMenu contextMenu = new ContentContextMenu(annotation.BookId);
            contextMenu.EditAnnotationPopupCloseAlarm += () => { IsAnnotationPopupOpen = false; };
            AnnotationViewModel viewModel = new AnnotationViewModel();

            contextMenu.DataContext = viewModel;
            viewModel.UpdateTagCollection += (tagItem, tagEnum) => { model.UpdateTagCollections(tagItem, tagEnum); };

            viewModel.SortTagCollection += (tagId, direction) => { model.SortTagCollection(tagId, direction); };


            contextMenu.ContextMenuClick += OnContextMenuClick;

            contextMenu.EditAnnotationDialogShow(annotation, contentMenuPosition, ContentMenuWidth, false);
        }

        /// <summary>
        /// Edit reloads data through AnnotationTools.GetAnnotationData() and ignores
        /// annotationJson. Delete uses Guid.Parse on the JSON ID, which throws FormatException for
        /// a non-Guid string. ModifyHilight and any other status do nothing here.
        /// </summary>
        private void OnContextMenuClick(ContextMenuStatue s, AnnotationJson annotationJson)
        {
            AnnotationsPageViewModel model = this.DataContext as AnnotationsPageViewModel;
            switch (s)
            {
                case ContextMenuStatue.EditAnnotation:
                    model.UpdateAnnotation(AnnotationTools.GetAnnotationData());
                    break;
                case ContextMenuStatue.DeleteAnnotation:
                    model.DeleteAnnotation(Guid.Parse(annotationJson.ID),annotationJson.BookId);
                    break;
                case ContextMenuStatue.ModifyHilight:
                    break;
                default:
                    break;
            }
        }

        private void AddATag(object sender, MouseButtonEventArgs e)
        {
            // Marking the routed event handled keeps the click from bubbling up to the list, so
            // the row is not also selected, which would trigger ListView_SelectionChanged.
            e.Handled = true;
            Annotation annotation = (sender as FrameworkElement).DataContext as Annotation;
            // AddATag, AddANote and Button_MouseLeftButtonDown share this body. A non-orphan
            // annotation has its Type overwritten with Note on the bound object before the popup
            // opens, and orphan or null data goes to OpenOrphanPage.
            if (annotation != null && annotation.Status != AnnotationStatusEnum.Orphan)
            {
                //Set annotation type "Note" as default on popup dialog.
                annotation.Type = AnnotationType.Note;
                // The click position relative to AnnotationListGrid places the popup.
                EditAnnotation(annotation, e.GetPosition(AnnotationListGrid));
            }
            else
            {
                OpenOrphanPage(annotation);
            }
        }

        private void AddANote(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            Annotation annotation = (sender as FrameworkElement).DataContext as Annotation;
            if (annotation != null && annotation.Status != AnnotationStatusEnum.Orphan)
            {
                //Set annotation type "Note" as default on popup dialog.
                annotation.Type = AnnotationType.Note;
                EditAnnotation(annotation, e.GetPosition(AnnotationListGrid));
            }
            else
            {
                OpenOrphanPage(annotation);
            }
        }

        /// <summary>
        /// Avoid sub-node conflict with selection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            Annotation annotation = (sender as FrameworkElement).DataContext as Annotation;
            if (annotation != null && annotation.Status != AnnotationStatusEnum.Orphan)
            {
                //Set annotation type "Note" as default on popup dialog.
                annotation.Type = AnnotationType.Note;
                EditAnnotation(annotation, e.GetPosition(AnnotationListGrid));
            }
            else
            {
                OpenOrphanPage(annotation);
            }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AnnotationsPageViewModel model = this.DataContext as AnnotationsPageViewModel;
            // Returns early while the tag popup is open. This skips the selection reset at the
            // end, so TagPopup_Closed clears the selection instead.
            if (model.TagPopupRealOpen)
            {
                return;
            }
            // Only the first added item is used.
            if (e.AddedItems.Count > 0 && !IsAnnotationPopupOpen)
            {
                if (e.AddedItems[0] is Annotation annotationItem)
                {
                    //It's a orphan annotation when the annotation status is Orphan
                    if (annotationItem.Status == AnnotationStatusEnum.Orphan)
                    {
                        OpenOrphanPage(annotationItem);
                    }
                    else
                    {
                        // The publication is found by BookId. The content page is opened only when
                        // the publication is listed (a title deleted from this device is not) and its
                        // status is something other than NotPurchased.
                        PublicationViewModel publicationviewModel = MainViewModel.Instance.PublicationsPageViewModelInstance.Publications.FirstOrDefault(o => o.BookId == annotationItem.BookId);
                        if (publicationviewModel != null && publicationviewModel.PublicationStatus != PublicationStatusEnum.NotPurchased)
                        {
                            // The annotation code travels as a string in Tag, and the
                            // AnnotationOrganiser type marks where the navigation came from.
                            NavigationRecord navigationRecord = new NavigationRecord()
                            {
                                BookId = annotationItem.BookId,
                                TOCId = annotationItem.TocId,
                                Type = NavigationType.AnnotationOrganiser,
                                Tag = annotationItem.AnnotationCode.ToString()
                            };

                            var parameters = new NavigationParameters();
                            parameters.Add("navigationRecord", navigationRecord);
                            parameters.Add("publicationviewModel", publicationviewModel);
                            // The parameter keys "navigationRecord" and "publicationviewModel"
                            // must match what the ContentPage target reads.
                            ServiceFactory.GetService<IRegionManager>().RequestNavigate("MainRegion", new Uri("ContentPage", UriKind.Relative), parameters);
                        }
                    }
                }

            }
            // Clearing the selection lets the same row raise SelectionChanged again on its next
            // click. The SelectionChanged raised by this reset has no added items, so the Count
            // check above skips it.
            AnnotationListView.SelectedItem = null;//clear Selected value
        }
        #endregion

        #region Search Text Box
        private void SearchButtonClick(object sender, RoutedEventArgs e)
        {
            string keyword = SearchTextBox.Text.Trim();
            AnnotationsPageViewModel viewmodel = this.DataContext as AnnotationsPageViewModel;
            // Empty keywords and the placeholder are ignored here; resetting the search happens in
            // KeyWordChanged instead.
            if (!string.IsNullOrEmpty(keyword) && keyword != "Search Annotations" && viewmodel != null)
            { viewmodel.SearchAnnotation(keyword); }
        }

        private void KeyWordChanged(object sender, TextChangedEventArgs e)
        {
            // Guards against the handler running before DeleteSearchButton is assigned, for
            // example while the XAML is still loading and setting Text.
            if (DeleteSearchButton != null)
            {
                string keyword = SearchTextBox.Text.Trim();
                if (string.IsNullOrWhiteSpace(keyword))
                {
                    DeleteSearchButton.Visibility = Visibility.Hidden;
                    AnnotationsPageViewModel viewmodel = this.DataContext as AnnotationsPageViewModel;
                    // Whitespace-only text resets the results right away with an empty keyword,
                    // without waiting for a search click.
                    viewmodel.SearchAnnotation(string.Empty);
                }
                else
                {
                    // The placeholder counts as no input, so the clear button stays hidden.
                    if (keyword == "Search Annotations")
                    {
                        DeleteSearchButton.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        DeleteSearchButton.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void SearchByEnter(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // SearchButtonClick does not use its arguments, so passing nulls is fine.
                SearchButtonClick(null, null);
            }
        }

        private void ClearDefaultText(object sender, RoutedEventArgs e)
        {
            string keyword = SearchTextBox.Text.Trim();
            // Removes the placeholder so the user types into an empty box.
            if (keyword == "Search Annotations")
            {
                SearchTextBox.Text = String.Empty;
            }
        }

        private void AddDefaultText(object sender, RoutedEventArgs e)
        {
            string keyword = SearchTextBox.Text.Trim();
            if (string.IsNullOrWhiteSpace(keyword))
            {
                // SelectedText replaces the current (empty or whitespace) selection with the
                // placeholder. The trimmed comparisons elsewhere still match it, and the resulting
                // TextChanged hides the clear button.
                SearchTextBox.SelectedText = "Search Annotations";
            }
        }

        private void ClearSearchText(object sender, RoutedEventArgs e)
        {
            // Setting empty text raises KeyWordChanged, which hides the clear button and resets
            // the search.
            SearchTextBox.Text = String.Empty;
        }
        #endregion

        #region History event
        private void HistorySelectionChange(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Items that are not RecentHistoryItem are ignored; after a valid item is handled,
                // the history popup is closed.
                RecentHistoryItem historyItem = e.AddedItems[0] as RecentHistoryItem;
                if (historyItem != null)
                {
                    AnnotationsPageViewModel model = this.DataContext as AnnotationsPageViewModel;
                    model.HistoryItemClick(historyItem);
                    model.IsHistoryPopupOpen = false;
                }
            }
        }
        #endregion

        #region Help Window
        private void HelpScreen_Click(object sender, RoutedEventArgs e)
        {
            // Builds a maximized, topmost, non-resizable help window. Its minimum size and dialog
            // content use the main window's current size, and the dialog content is built by
            // CreateDialog with 1 as its first argument.
            helpTipsWindow = new Window();
            helpTipsWindow.Title = "HelpTips";
            HelpScreenDialog helpScreenDialog = new HelpScreenDialog();
            helpTipsWindow.WindowState = WindowState.Maximized;
            helpTipsWindow.ResizeMode = ResizeMode.NoResize;
            helpTipsWindow.MinHeight = Application.Current.MainWindow.ActualHeight;
            helpTipsWindow.MinWidth = Application.Current.MainWindow.ActualWidth;
            helpTipsWindow.ShowInTaskbar = false;
            helpTipsWindow.Content = helpScreenDialog.CreateDialog(1, Application.Current.MainWindow.ActualWidth, Application.Current.MainWindow.ActualHeight);
            Uri iconUri = new Uri("pack://application:,,,/Assets/ZalsaRen_Logo.ico", UriKind.RelativeOrAbsolute);
            helpTipsWindow.Icon = BitmapFrame.Create(iconUri);
            helpTipsWindow.Topmost = true;
            helpTipsWindow.Show();
        }
        #endregion
        #region Setting order
        private void ImageMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            AnnotationsPageViewModel page = this.DataContext as AnnotationsPageViewModel;
            Image image = sender as Image;
            var tagId = (Guid)image.Tag;
            // SingleOrDefault throws if two items share the TagId. The tag swaps places with the
            // one before it, so clicking B in [A, B, C] gives [B, A, C]; a tag already at index 0
            // stays where it is.
            var selected = page.TagCollections.Where(x => x.Tag.TagId == tagId).SingleOrDefault();
            var selectedIndex = page.TagCollections.IndexOf(selected);
            if (selectedIndex != 0)
            {
                TagItem exchange = page.TagCollections[selectedIndex - 1];
                page.TagCollections[selectedIndex - 1] = selected;
                page.TagCollections[selectedIndex] = exchange;

                // Called only after a swap, so TagOrderChanged sees the new order.
                page.TagOrderChanged();
            }
        }
        private void ImageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AnnotationsPageViewModel page = this.DataContext as AnnotationsPageViewModel;
            Image image = sender as Image;
            var tagId = (Guid)image.Tag;
            // The mirror of the handler above: the tag swaps with the one after it, so clicking B
            // in [A, B, C] gives [A, C, B]; the last tag stays where it is.
            var selected = page.TagCollections.Where(x => x.Tag.TagId == tagId).SingleOrDefault();
            var selectedIndex = page.TagCollections.IndexOf(selected);
            if (selectedIndex < (page.TagCollections.Count - 1))
            {
                TagItem exchange = page.TagCollections[selectedIndex + 1];
                page.TagCollections[selectedIndex + 1] = selected;
                page.TagCollections[selectedIndex] = exchange;
                page.TagOrderChanged();
            }
        }
        #endregion
        /// <summary>
        /// Resets the flag that blocks ListView_SelectionChanged and clears the selection that the
        /// early return left in place.
        /// </summary>
        private void TagPopup_Closed(object sender, EventArgs e)
        {
            AnnotationsPageViewModel model = this.DataContext as AnnotationsPageViewModel;
            model.TagPopupRealOpen = false;
            AnnotationListView.SelectedItem = null;
        }
        #region print&save + -share event

        /// <summary>
        /// Writes the HTML to a fixed file name in the app's local data folder, then shows
        /// PDFPrintWindow as a modal dialog owned by the main window at a fixed position of 400
        /// left and 100 top. The date argument uses invariant culture, giving a two-digit day, an
        /// English month abbreviation and a four-digit year.
        /// </summary>
        private async void PrintContent(object sender, RoutedEventArgs e)
        {
            string annotationContent = GetAnnotationHtmlString();
            string localDataFolder = Path.Combine(ZalsaRen.Red.Common.HelpClass.GlobalAccess.DirectoryService.GetAppRootPath(), ConstantString.LocalDataFolder);
            // The folder is created before SaveAsPdf writes into it.
            if (!Directory.Exists(localDataFolder))
            {
                Directory.CreateDirectory(localDataFolder);
            }
            string pdfFilePath = Path.Combine(localDataFolder, ConstantString.TemplePDFFileName);
            // The await completes before the print window opens, so the window loads the finished
            // file.
            await SharingTools.SaveAsPdf(annotationContent, string.Empty, pdfFilePath, DateTime.Now.ToString("dd MMM yyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo));
            PDFPrintWindow printWindow = new PDFPrintWindow(pdfFilePath);
            printWindow.Owner = Application.Current.MainWindow;
            printWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            printWindow.ShowInTaskbar = false;
            printWindow.Left = 400;//Set the left position of the print windows
            printWindow.Top = 100;//Set the Top position of the print windows
            printWindow.ShowDialog();
        }

        /// <summary>
        /// The PDF is written only when the dialog returns true; cancelling, which returns false or
        /// null, writes nothing.
        /// </summary>
        private async void SaveAsPDF(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = "ZalsaRen_Document";
            dialog.Filter = @"PDF Documents|*.pdf";
            dialog.DefaultExt = ".pdf";
            bool? result = dialog.ShowDialog();
            if (result == true)
            {
                string annotationContent = GetAnnotationHtmlString();
                await SharingTools.SaveAsPdf(annotationContent, string.Empty, dialog.FileName, DateTime.Now.ToString("dd MMM yyyy", System.Globalization.DateTimeFormatInfo.InvariantInfo));
            }
        }

        /// <summary>
        /// Returns an empty string when the collection is null or empty, and that empty string is
        /// still passed to SaveAsPdf by both callers.
        /// </summary>
        private string GetAnnotationHtmlString()
        {
            string annotationString = string.Empty;
            AnnotationsPageViewModel viewModel = this.DataContext as AnnotationsPageViewModel;
            if (viewModel.AnnotationCollections != null && viewModel.AnnotationCollections.Count > 0)
            {
                // Select is lazy, so the mapping runs inside GetAnnotationShareString. The
                // document title joins the guide card name and TOC title, as in "Chapter >
                // Section", and UpdatedTime is converted to local time before formatting.
                IEnumerable<PrintAnnotationInfo> data = viewModel.AnnotationCollections.Select(ann => new PrintAnnotationInfo//convert annotation data to print data
                {
                    BookTitle = ann.BookTitle,
                    FullDocumentTitle = ann.GuideCardName + " > " + ann.TOCTitle,
                    IsOrphan = ann.Status == AnnotationStatusEnum.Orphan,
                    HighlightText = ann.HighlightText,
                    IsNote = ann.Type == AnnotationType.Note,
                    NoteText = ann.NoteText,
                    CategoryTags = ann.CategoryTags,
                    UpdatedTime = ann.UpdatedTime.ToLocalTime().ToString("dd MMM yyyy")
                });
                // IsIncludeHighlight is passed through to decide how highlights appear in the
                // output.
                annotationString = SharingTools.GetAnnotationShareString(data, viewModel.IsIncludeHighlight);
            }
            return annotationString;
        }
        #endregion

    }
}
