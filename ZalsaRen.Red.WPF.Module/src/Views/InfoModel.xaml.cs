/*
 * Info window for a publication that takes its title and data context from the given BaseContext
 * and registers itself as MainViewModel.InfoModelWindow while open.
 */
using ZalsaRen.Red.WPF.Module.Controls;
using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for InfoModel.xaml
    /// </summary>
    public partial class InfoModel : WindowBase
    {
        public InfoModel(BaseContext<PublicationInfoPageViewModel> data)
        {
            InitializeComponent();
            Title = data.Title;
            DataContext = data.Content;
            MainViewModel.Instance.InfoModelWindow = this;
            Closed += InfoModel_Closed;
        }

        private void InfoModel_Closed(object sender, System.EventArgs e)
        {
            // Clearing the reference on close keeps MainViewModel from holding a closed window.
            MainViewModel.Instance.InfoModelWindow = null;
        }
    }
}
