/*
 * Shows the popup menu that appears over selected or annotated book text, and turns the user's
 * choice into a ContextMenuClick event that carries an AnnotationJson. Show opens it for a fresh
 * selection and EditAnnotationDialogShow opens it for a stored Annotation. Both go through
 * ContextMenuInitial, which builds one Popup hosting this control, places HighlightPopup and picks
 * the menu panel to show. Choosing highlight or note fades the menu and opens HighlightPopup,
 * whose Closed handler saves tags and note text through AnnotationTools and reports an add, edit
 * or highlight change. The flags IsEditAnnotation, IsDeleteAnnotation, IsModifyHighlight and
 * IsCancelHighlight pass state from the button handlers to that Closed handler, so they must be
 * set before HighlightPopup closes.
 */
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.Infrastructure.Notification;
using ZalsaRen.Red.WPF.Module.JsonConvertEntity;
using ZalsaRen.Red.WPF.Module.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace ZalsaRen.Red.WPF.Module.Controls
{
    /// <summary>
    /// ContentContextMenu.xaml 的交互逻辑
    /// </summary>
    public partial class ContentContextMenu : UserControl
    {
        #region delegate
        /// <summary>
        /// The host receives every menu action through ContextMenuClick. The event is raised
        /// without a null check, so a handler must be attached before any button that raises it is
        /// used. Copy, LegalDefine and Share pass null instead of an AnnotationJson.
        /// </summary>
        public delegate void BtnClickHandle(ContextMenuStatue s,AnnotationJson annotationJson);
        public delegate void EditAnnotationPopupCloseHandler();
        public event BtnClickHandle ContextMenuClick;
        /// <summary>
        /// Raised at the end of every HighlightPopup close, including closes after a cancelled or
        /// deleted annotation, and after any ContextMenuClick raised by that close.
        /// </summary>
        public event EditAnnotationPopupCloseHandler EditAnnotationPopupCloseAlarm;
        #endregion

        #region Private Fields
        /// <summary>
        /// Created once by ContextMenuInitial and reused after that. Close needs it to exist, so
        /// Show or EditAnnotationDialogShow must run first.
        /// </summary>
        private Popup popup;
        /// <summary>
        /// Opacity that hides ContextMenuDialog while it keeps its layout, which collapsing it
        /// would not do.
        /// </summary>
        private const double COLLAPSE = 0.00001;
        /// <summary>
        /// 当前操作的批注对象
        /// </summary>
        private Annotation EditObject { get; set; }
        /// <summary>
        /// Set by EditAnnotationDialogShow. InitialMenuBtn uses it to choose the edit panels, and
        /// HighlightPopup_Closed uses it to reuse EditObject's code and TocId instead of a new Guid
        /// and TocId 0.
        /// </summary>
        private bool IsEditAnnotation;
        /// <summary>
        /// Set just before a stored annotation is deleted, so that HighlightPopup_Closed does not
        /// save that annotation again.
        /// </summary>
        private bool IsDeleteAnnotation;
        /// <summary>
        /// Holds isShowMenu from EditAnnotationDialogShow. When true, the close reports
        /// ModifyHilight instead of EditAnnotation.
        /// </summary>
        private bool IsModifyHighlight;
        private int BookId { get; set; }
        private Point DialogPosition { get; set; }
        private double PaddingLeft { get; set; }
        #endregion
        public ContentContextMenu(int bookId)
        {
            InitializeComponent();
            BookId = bookId;
            // Runs on each Loaded, so the dictionary check for BookId is repeated whenever the
            // control is loaded again. The source button is hidden every time.
            this.Loaded += (s, arg) =>
            {
                ViewSourceBtn.Visibility = Visibility.Collapsed;
                DictionaryBtn.Visibility = (DictionaryUtil.IsDictionaryDownloaded(BookId) ? Visibility.Visible : Visibility.Collapsed);
                         
                
            };
        }
        /// <summary>
        /// 选择文字后右击弹出的菜单
        /// </summary>
        /// <param name="p">弹出窗口位置</param>
        /// <param name="paddingLeft">页面空白左边距</param>
        public void Show(Point p, double paddingLeft, bool isSameToc)
        {
            // The note date shows the day, the abbreviated month name and the four-digit year.
            this.NoteDate.Text = DateTime.Now.ToString("dd MMM yyyy");
            // AnnotationMenuPanel is shown only when isSameToc is true.
            AnnotationMenuPanel.Visibility = isSameToc ? Visibility.Visible : Visibility.Collapsed;
            this.ContextMenuInitial(p, paddingLeft);
        }
        /// <summary>
        /// 编辑批注弹出的菜单
        /// </summary>
        /// <param name="paddingLeft">页面空白左边距</param>
        public void EditAnnotationDialogShow(Annotation annotation,Point p, double paddingLeft,bool isShowMenu)
        {
            NoteDate.Text = annotation.UpdatedTime.ToString("dd MMM yyyy");
            // EditObject and IsEditAnnotation must be set before ContextMenuInitial, because
            // InitialMenuBtn reads them to pick the highlight or note panel.
            EditObject = annotation;
            IsEditAnnotation = true;
            this.IsModifyHighlight = isShowMenu;
            ContextMenuInitial(p, paddingLeft);
            // With isShowMenu false the editor opens at once. With true the menu stays up, and the
            // editor opens only from the Edit or highlight-to-note buttons.
            this.EditAnnotation(isShowMenu);
           
        }
        /// <summary>
        /// 打开窗口初始化
        /// </summary>
        /// <param name="p">窗口弹出的位置</param>
        /// <param name="paddingLeft">页面左边边距偏移</param>
        private void ContextMenuInitial(Point p, double paddingLeft)
        {
            this.DialogPosition = p;
            this.PaddingLeft = paddingLeft;
            if (this.popup == null)
            {
                // The popup hosts this control. MousePoint places it at the mouse rather than at
                // p, and StaysOpen false closes it on a click outside it.
                this.popup = new Popup { Child = this, AllowsTransparency = true, PopupAnimation = PopupAnimation.Fade, Placement = PlacementMode.MousePoint, StaysOpen = false };
            }
            // Here p only steers where HighlightPopup opens.
            FixedDialogPosition(p, paddingLeft);
            if (this.popup.Child != null)
            {
                this.popup.Focus();
                this.popup.IsOpen = true;
            }
            InitialMenuBtn();
        }
        private void FixedDialogPosition(Point p, double paddingLeft)
        {
            //tooltip居中显示
            double horizontalPos = (Application.Current.MainWindow.ActualWidth - paddingLeft) / 2;
            // Near the top (Y below 300) the editor opens below the point, and near the bottom
            // (within 350 of the window height) it opens above. The later check wins when both
            // match: in a window 600 high, Y = 280 passes both tests and ends as Top.
            if (p.Y > 0 && p.Y < 300)
            {
                HighlightPopup.Placement = PlacementMode.Bottom;
            }
            if (p.Y > Application.Current.MainWindow.ActualHeight - 350)
            {
                HighlightPopup.Placement = PlacementMode.Top;
                if (p.X > 0 && p.X < 100)
                {
                    // A point within 100 of the left edge is pushed 100 to the right.
                    HighlightPopup.HorizontalOffset = 100;
                }
            }
            // An X of 0 centres the editor: a window width of 1200 and a paddingLeft of 200 give
            // horizontalPos 500 and an offset of 400.
            if (p.X == 0)
            {
                HighlightPopup.HorizontalOffset = horizontalPos - 100;
            }

        }
        /// <summary>
        /// A fresh selection gets the new-annotation panel, and a stored annotation gets the
        /// highlight or note panel according to EditObject.Type. Any other type leaves the panels
        /// as they were.
        /// </summary>
        private void InitialMenuBtn()
        {
            if (!IsEditAnnotation)
            {
                this.NewAnnotationMenuPanel.Visibility = Visibility.Visible;
                this.HighlightMenuPanel.Visibility = Visibility.Collapsed;
                this.NoteMenuPanel.Visibility = Visibility.Collapsed;
                this.NoteMenuPanel.IsEnabled = false;
            }
            else
            {
                if (EditObject.Type == AnnotationType.Highlight)
                {
                    this.NewAnnotationMenuPanel.Visibility = Visibility.Collapsed;
                    this.HighlightMenuPanel.Visibility = Visibility.Visible;
                    this.NoteMenuPanel.Visibility = Visibility.Collapsed;
                    this.NoteMenuPanel.IsEnabled = false;
                }
                else if (EditObject.Type == AnnotationType.Note)
                {
                    this.NewAnnotationMenuPanel.Visibility = Visibility.Collapsed;
                    this.HighlightMenuPanel.Visibility = Visibility.Collapsed;
                    this.NoteMenuPanel.Visibility = Visibility.Visible;
                }

            }
        }
        private void NoteTextBoxFocus(object sender, RoutedEventArgs e)
        {

        }
        private void AddHighlight(object sender, RoutedEventArgs e)
        {
            this.AnnotationDialog(AnnotationType.Highlight);
        }
        private void DeleteAnnotation(object sender, RoutedEventArgs e)
        {
            // Both popups are pinned so that the confirm dialog, by taking focus, does not close
            // them before the answer is known.
            popup.StaysOpen = true;
            HighlightPopup.StaysOpen = true;
            AnnotationViewModel viewModel = this.DataContext as AnnotationViewModel;
            if (IsEditAnnotation && EditObject != null)
            {
                if (ServiceFactory.GetService<INotificationService>().Confirm("Delete " + viewModel.AnnotationTitle + "? ", string.Empty))
                {
                    // Set before ContextMenuClick and before the close, so that
                    // HighlightPopup_Closed skips saving the annotation being deleted.
                    IsDeleteAnnotation = true;
                    // Only the identifying fields BookId, ID and TocId are filled in.
                    AnnotationJson json = new AnnotationJson()
                    {
                        BookId = EditObject.BookId,
                        ID = EditObject.AnnotationCode.ToString(),
                        TocId = EditObject.TocId
                    };
                    ContextMenuClick(ContextMenuStatue.DeleteAnnotation, json);
                    popup.StaysOpen = false;
                    HighlightPopup.StaysOpen = false;
                    this.popup.IsOpen = false;
                    HighlightPopup.IsOpen = false;
                }
                else
                {
                    // On a refusal the popups are unpinned but stay open.
                    popup.StaysOpen = false;
                    HighlightPopup.StaysOpen = false;
                }
            }
            else
            {
                if (ServiceFactory.GetService<INotificationService>().Confirm("Delete " + viewModel.AnnotationTitle + "? ", string.Empty))
                {
                    // The selection has no stored annotation yet, so the host is not told. This
                    // flag must be set before the popups close: it stops the close handler from
                    // turning the cancelled selection into a new annotation.
                    IsCancelHighlight = true;
                    popup.StaysOpen = false;
                    HighlightPopup.StaysOpen = false;
                    this.popup.IsOpen = false;
                    HighlightPopup.IsOpen = false;
                }
                else
                {
                    popup.StaysOpen = false;
                    HighlightPopup.StaysOpen = false;
                }
            }
        }
        private void EditAnnotation(bool isShowMenu)
        {

            // RestoreEditDialog runs in both cases, so the view model holds EditObject's data even
            // while only the menu is shown.
            if (!isShowMenu)
            {
                this.AnnotationDialog(EditObject.Type);
            }
            var viewModel = this.DataContext as AnnotationViewModel;
            viewModel.RestoreEditDialog(EditObject);
        }
        private void AnnotationDialog(AnnotationType annotationType)
        {
            // The menu is faded and its flyout hidden, and then HighlightPopup opens as the editor
            // for the given type.
            this.ContextMenuDialog.Opacity = COLLAPSE;
            this.FlyoutAttached.Visibility = Visibility.Hidden;
            this.HighlightPopup.IsOpen = true;
            var viewModel = this.DataContext as AnnotationViewModel;
            viewModel.Switch(annotationType);
            if (annotationType == AnnotationType.Note)
            {
                // Focus is queued at Background priority, behind pending layout and render work,
                // so NoteTextBox is shown before it takes the keyboard.
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    Keyboard.Focus(NoteTextBox);
                }));
            }
        }

        private void DeleteTag(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            // The button's Tag must hold a boxed Guid, because any other value throws on this
            // cast.
            Guid tagGuid = (Guid)btn.Tag;
            // Pinned as in DeleteNote: the confirm dialog would otherwise close HighlightPopup, whose
            // Closed handler saves a new selection, and the reopened popup would save it again.
            popup.StaysOpen = true;
            HighlightPopup.StaysOpen = true;
            var viewModel = this.DataContext as AnnotationViewModel;
            viewModel.DeleteTag(tagGuid);
            popup.StaysOpen = false;
            HighlightPopup.StaysOpen = false;
            // The editor is reopened after unpinning, in case the delete closed it.
            HighlightPopup.IsOpen = true;
        }
        private void EditTag(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            Guid id = (Guid)btn.Tag;
            var viewModel = this.DataContext as AnnotationViewModel;
            viewModel.EditTagDialogOpen(id);

        }
        /// <summary>
        /// Set only when an unsaved selection is deleted. While it is true, HighlightPopup_Closed
        /// saves and reports nothing but still raises EditAnnotationPopupCloseAlarm.
        /// </summary>
        private bool IsCancelHighlight = false;
        private void HighlightPopup_Closed(object sender, EventArgs e)
        {
            if (!IsCancelHighlight)
            {
                AnnotationViewModel viewModel = this.DataContext as AnnotationViewModel;
                //创建批注 取消批注 编辑批注
                var idList = viewModel.TagCollections.Where(t => t.IsCheck).Select(t => t.Tag.TagId).ToList();
                if (!IsDeleteAnnotation)
                {
                    var annotationType = viewModel.GetAnnotationType();
                    // A stored annotation keeps its AnnotationCode and TocId, while a new one gets
                    // a fresh Guid and TocId 0.
                    var json = new AnnotationJson
                    {
                        ID = IsEditAnnotation ? EditObject.AnnotationCode.ToString() : Guid.NewGuid().ToString(),
                        IsNote = annotationType == AnnotationType.Note,
                        TagColors = viewModel.TagCollections.Where(t => t.IsCheck).Select(t => t.Tag.Color).ToList(),
                        TocId = IsEditAnnotation ? EditObject.TocId : 0
                    };
                    // Tags, note text and type are saved under json.ID before the host is told, so
                    // the ID the host receives already has its attached data.
                    AnnotationTools.SaveAttachedData(json.ID, idList, viewModel.NoteInput, annotationType);
                    if (IsEditAnnotation)
                    {
                        // IsModifyHighlight takes precedence over the plain edit, including when
                        // EditHighlightToNote has switched the annotation to a note.
                        if (IsModifyHighlight)
                        {
                            this.ContextMenuClick(ContextMenuStatue.ModifyHilight, json);
                        }
                        else
                        {
                            this.ContextMenuClick(ContextMenuStatue.EditAnnotation, json);
                        }
                    }
                    else
                        this.ContextMenuClick(ContextMenuStatue.AddAnnotation, json);
                }
            }
            if (EditAnnotationPopupCloseAlarm != null)
            {
                EditAnnotationPopupCloseAlarm();
            }
        }

        private void AddNote(object sender, RoutedEventArgs e)
        {
            this.AnnotationDialog(AnnotationType.Note);
        }

        private void Copy(object sender, RoutedEventArgs e)
        {
            // Fades the menu as the editor does, but does not open HighlightPopup.
            this.ContextMenuDialog.Opacity = COLLAPSE;
            this.FlyoutAttached.Visibility = Visibility.Hidden;
            this.ContextMenuClick(ContextMenuStatue.Copy, null);
        }

        private void EditAnnotation(object sender, RoutedEventArgs e)
        {
            this.EditAnnotation(false);
        }
        private void EditHighlightToNote(object sender, RoutedEventArgs e)
        {
            // Changes the type on EditObject itself, so the editor opens in note mode.
            EditObject.Type = AnnotationType.Note;
            this.EditAnnotation(false);
        }
        private void DeleteNote(object sender, RoutedEventArgs e)
        {
            // Both popups are pinned while the view model removes the note and unpinned
            // afterwards. Unlike DeleteTag, this does not reopen HighlightPopup.
            popup.StaysOpen = true;
            HighlightPopup.StaysOpen = true;
            AnnotationViewModel viewModel = this.DataContext as AnnotationViewModel;
            viewModel.DeleteNote();
            popup.StaysOpen = false;
            HighlightPopup.StaysOpen = false;
        }

        private void LegalDefine(object sender, RoutedEventArgs e)
        {
            this.ContextMenuClick(ContextMenuStatue.LegalDefine, null);
        }
        public void Close()
        {
            // Closes only the outer menu popup. HighlightPopup and ViewSourcePopup are left as
            // they are.
            if (popup.IsOpen) popup.IsOpen = false;
        }

        private void ViewSourceClick(object sender, RoutedEventArgs e)
        {
            ContextMenuDialog.Opacity = COLLAPSE;
            FlyoutAttached.Visibility = Visibility.Hidden;
            // Shows the HTML of the current selection, taken from HtmlTools, in its own popup.
            ViewSourceBlock.Text = HtmlTools.GetSelectHtml();
            ViewSourcePopup.IsOpen = true;
        }

        private void ImageMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            AnnotationViewModel viewModel = this.DataContext as AnnotationViewModel;
            Image image = sender as Image;
            Guid tagId = (Guid)image.Tag;
            // Moves the clicked tag one place up by swapping it with the tag before it: in [A, B,
            // C] a click on C gives [A, C, B]. The first item stays where it is.
            TagItem item = viewModel.TagCollections.Where(x => x.Tag.TagId == tagId).SingleOrDefault();
            int index = viewModel.TagCollections.IndexOf(item);
            if (index != 0)
            {
                TagItem previous = viewModel.TagCollections[index - 1];
                viewModel.TagCollections[index - 1] = item;
                viewModel.TagCollections[index] = previous;
                // The view model is told after the swap, with the tag's id and the direction of
                // the move.
                viewModel.TagOrderChanged();
                viewModel.InvokeTagCollection(tagId, "Up");
            }
        }

        private void ImageMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AnnotationViewModel viewModel = this.DataContext as AnnotationViewModel;
            Image image = sender as Image;
            Guid tagId = (Guid)image.Tag;
            TagItem item = viewModel.TagCollections.Where(x => x.Tag.TagId == tagId).SingleOrDefault();
            int index = viewModel.TagCollections.IndexOf(item);
            // The last item cannot move down. In [A, B, C] a click on B gives [A, C, B].
            if (index < viewModel.TagCollections.Count - 1)
            {
                TagItem nextItem = viewModel.TagCollections[index + 1];
                viewModel.TagCollections[index + 1] = item;
                viewModel.TagCollections[index] = nextItem;
                viewModel.TagOrderChanged();
                viewModel.InvokeTagCollection(tagId, "Down");
            }
        }

        private void Share(object sender, RoutedEventArgs e)
        {
            this.ContextMenuClick(ContextMenuStatue.Share, null);
        }

      
    }
}
