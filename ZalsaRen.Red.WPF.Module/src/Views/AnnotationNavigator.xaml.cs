/*
 * Code-behind for a panel that lists annotations and lets the user filter them by type and by tag,
 * jump to one, or add a note or tag to one. The handlers do little work themselves: they take the
 * ContentPageViewModel from DataContext, call into it, and then copy its tag state back onto the
 * all-tags checkbox. The type menu is a fixed static list, and its Name strings are matched in
 * MenuListViewOnItemClick. Add-note and add-tag clicks share one timestamp, so a second click on
 * either one within 1200 ms is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.ViewModels;
using ZalsaRen.Red.Common.HelpClass;
using System.Windows.Threading;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// AnnotationNavigator.xaml 的交互逻辑
    /// </summary>
    public partial class AnnotationNavigator : UserControl
    {
        /// <summary>
        /// Shared by every instance. Each Name must match a case label in MenuListViewOnItemClick,
        /// or choosing that item leaves the view model's filter unchanged.
        /// </summary>
        private static readonly List<ContentMenuItem> MENU_LIST = new List<ContentMenuItem>
        {
            new ContentMenuItem {Name = "All", LabelId = "AnnotationFilterAllText"},
            new ContentMenuItem {Name = "Notes", LabelId = "AnnotationFilterNotesText"},
            new ContentMenuItem {Name = "Highlights", LabelId = "AnnotationFilterHighlightsText"}
        };

        public List<ContentMenuItem> MenuList
        {
            get
            {
                return MENU_LIST;
            }
        }
        /// <summary>
        /// Starts at "All". It is applied to the menu on Loaded, and it changes whenever the user
        /// picks another menu item.
        /// </summary>
        private string selectedMenu = "All";
        public string SelectedMenu
        {
            get { return selectedMenu; }
            set { selectedMenu = value; }
        }

        /// <summary>
        /// Set when the control is created, so an add-note or add-tag click within 1200 ms of
        /// construction is also ignored.
        /// </summary>
        private DateTime lastclicktime = DateTime.Now;

        public AnnotationNavigator()
        {
            InitializeComponent();
            this.Loaded += AnnotationNavigator_Loaded;
            AnnotationMenuListView.ItemsSource = MenuList;
        }

        private void AnnotationNavigator_Loaded(object sender, RoutedEventArgs e)
        {
            LoadLeftSideContent(selectedMenu);
        }

        private void LoadLeftSideContent(string menuName)
        {
            AnnotationMenuListView.SelectedValue = menuName;
        }

        private void AnnotationItemClick(object sender, SelectionChangedEventArgs e)
        {
            // Only the first newly selected item is used; a change that only clears the selection
            // does nothing.
            if (e.AddedItems.Count > 0)
            {
                //Annotation item got selected
                var annotation = e.AddedItems[0] as Annotation;
                var viewModel = DataContext as ContentPageViewModel;
                if (annotation != null && viewModel != null)
                {
                    viewModel.GotoAnnotation(annotation, NavigationType.Annotation);
                }
            }
        }

        private void AllTagClick(object sender, RoutedEventArgs e)
        {
            var checkbox = sender as CheckBox;
            // If the click left the box indeterminate (null), it is set to false, so reading Value
            // below does not throw and CheckAllTags always gets a definite bool.
            checkbox.IsChecked = (!checkbox.IsChecked.HasValue ? false : checkbox.IsChecked);
            var viewModel = this.DataContext as ContentPageViewModel;
            viewModel.CheckAllTags(checkbox.IsChecked.Value);
        }

        private void NoTagClick(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as ContentPageViewModel;
            var statue = viewModel.GetAllTagStatue();
            // Recomputes the all-tags box from the view model; unlike TagClicked, this does not
            // ask the view model to refilter.
            SetAllTag(statue);
        }

        private void TagClicked(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as ContentPageViewModel;
            // Filtering comes first, so the status read next reflects the tag change that was just
            // made.
            viewModel.FilterAnnotationData();
            var statue = viewModel.GetAllTagStatue();
            SetAllTag(statue);
        }

        private void SetAllTag(ThreeStatue statue)
        {
            switch (statue)
            {
                case ThreeStatue.All:
                    AllTag.IsChecked = true;
                    break;
                // NotSure maps to null, which shows the checkbox's indeterminate state.
                case ThreeStatue.NotSure:
                    AllTag.IsChecked = null;
                    break;
                case ThreeStatue.None:
                    AllTag.IsChecked = false;
                    break;
            }
        }

        private void TagFilter_Click(object sender, RoutedEventArgs e)
        {
            TagFilterPopup.IsOpen = true;
        }

        private void VerticalList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollView = sender as ScrollViewer;
            if (scrollView != null)
            {
                // Moves one line per wheel event whatever the size of the delta: a positive delta
                // scrolls up, and zero or a negative delta scrolls down.
                if (e.Delta > 0)
                {
                    scrollView.LineUp();
                }
                else
                {
                    scrollView.LineDown();
                }
            }
            // Set even when the sender is not a ScrollViewer, so the default wheel scrolling never
            // runs on top of this one.
            e.Handled = true;
        }

        private void AddANote(object sender, MouseButtonEventArgs e)
        {
            var currentTime = DateTime.Now;
            var timeSpan = currentTime - lastclicktime;
            // For example, a click 800 ms after the last accepted one is consumed without opening
            // anything. The timestamp is not moved, so the 1200 ms still counts from the last
            // accepted click.
            if (timeSpan.TotalMilliseconds < 1200)
            {
                e.Handled = true;
                return;
            }
            lastclicktime = currentTime;

            var annotation = ((sender as FrameworkElement).DataContext as Annotation);
            var viewModel = DataContext as ContentPageViewModel;
            if (annotation != null && viewModel != null)
            {
                viewModel.GotoAnnotation(annotation, NavigationType.AddNote);
            }
            // Marked handled so the mouse press stops routing up to the containing elements.
            e.Handled = true;
        }

        private void MenuListViewOnItemClick(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            var itemMenu = e.AddedItems[0] as ContentMenuItem;
            if (itemMenu != null)
            {
                SelectedMenu = itemMenu.Name;
                LoadLeftSideContent(itemMenu.Name);
                var viewModel = DataContext as ContentPageViewModel;
                switch (itemMenu.Name)
                {
                    case "All":
                        viewModel.AnnotationType = AnnotationType.All; break;
                    case "Notes":
                        viewModel.AnnotationType = AnnotationType.Note; break;
                    case "Highlights":
                        viewModel.AnnotationType = AnnotationType.Highlight;
                        break;
                }
            }
        }

        private void AddATag(object sender, RoutedEventArgs e)
        {
            var currentTime = DateTime.Now;
            var timeSpan = currentTime - lastclicktime;
            // Uses the same timestamp as AddANote, so adding a tag within 1200 ms of adding a note
            // is ignored too.
            if (timeSpan.TotalMilliseconds < 1200)
            {
                e.Handled = true;
                return;
            }
            lastclicktime = currentTime;
            var annotation = ((sender as FrameworkElement).DataContext as Annotation);
            var viewModel = DataContext as ContentPageViewModel;
            if (annotation != null && viewModel != null)
            {
                viewModel.GotoAnnotation(annotation, NavigationType.AddTag);
            }
            e.Handled = true;
        }

        public void ScrollTo(Annotation annotation)
        {
            var viewModel = DataContext as ContentPageViewModel;

            if (annotation != null)
            {
                // Matches on AnnotationCode, not on the object reference, so a different object
                // with the same code still finds its row; FindIndex gives -1 when no code matches.
                var index = viewModel.AnnotationCollections.ToList().FindIndex(x => x.AnnotationCode == annotation.AnnotationCode);

                // Invoke is synchronous, so a caller on another thread waits until the scroll has
                // run on the UI thread.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
              {
                  //Currently selected annotation
                  if (index > -1)
                  {
                      AnnationList.ScrollIntoView(AnnationList.Items[index]);
                  }

              }));

            }
        }

    }
}
