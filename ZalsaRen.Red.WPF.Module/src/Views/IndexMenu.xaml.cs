/*
 * Table-of-contents list for the content page. On load it subscribes to IndexChangedEvent to
 * scroll the matching entry into view. A picked entry is passed to the ContentPageViewModel data
 * context, after which the selection is cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using ZalsaRen.Red.Common.BusinessModel;
using ZalsaRen.Red.Common.HelpClass;
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.Events;
using ZalsaRen.Red.WPF.Module.Infrastructure;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.ViewModels;
using Microsoft.Practices.Prism.PubSubEvents;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for IndexMenu.xaml
    /// </summary>
    public partial class IndexMenu : UserControl
    {
        public IndexMenu()
        {
            InitializeComponent();
            //注册目录跳转到相应的地方事件
            Loaded += IndexMenu_Loaded;
        }

        private void IndexMenu_Loaded(object sender, RoutedEventArgs e)
        {
            IEventAggregator eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>();
            eventAggregator.GetEvent<IndexChangedEvent>().Subscribe(ScrollToIndexItem);
        }

        /// <summary>
        /// A null item from the event is ignored.
        /// </summary>
        private void ScrollToIndexItem(IndexMenuItem indexItem)
        {
            if (indexItem != null)
            {
                indexList.ScrollIntoView(indexItem);
            }
        }

        private async void IndexMenuItemClick(object sender, SelectionChangedEventArgs e)
        {
            var model = DataContext as ContentPageViewModel;
            var item = indexList.SelectedItem as IndexMenuItem;

            if (model != null && item != null)
            {
                await model.CurrentSectedIndexChanged(item);
            }

            // Clearing runs after the await, even when the data context is not a
            // ContentPageViewModel, so the same entry can be picked again; the SelectionChanged
            // this raises finds no selected item and does nothing.
            indexList.SelectedItem = null;
        }
    }
}
