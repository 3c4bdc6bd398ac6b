/*
 * Loads recent history when constructed and exposes it as a bindable collection for the history
 * view.
 */
using Microsoft.Practices.Prism.Mvvm;
using System.Collections.ObjectModel;
using ZalsaRen.Red.Common.Business;
using ZalsaRen.Red.Common.BusinessModel;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    public class HistoryViewModel : BindableBase
    {
        private ObservableCollection<RecentHistoryItem> historyPublications;
        public ObservableCollection<RecentHistoryItem> HistoryPublications
        {
            get { return historyPublications; }
            set { SetProperty(ref historyPublications, value); }
        }

        public HistoryViewModel()
        {
            // Requests ten recent items; if the result is null or empty, HistoryPublications stays
            // null, so bound views get null rather than an empty collection.
            var HistoryResults = AppServiceBase<PublicationContentUtil>.Instance.GetRecentHistory(10, false, false);
            if (HistoryResults != null && HistoryResults.Count != 0)
                HistoryPublications = new ObservableCollection<RecentHistoryItem>(HistoryResults);
        }
    }
}
