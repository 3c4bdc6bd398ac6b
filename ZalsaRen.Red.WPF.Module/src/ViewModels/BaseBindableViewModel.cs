using Microsoft.Practices.Prism.Mvvm;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    /// <summary>
    /// Bindable base view model
    /// </summary>
    public class BaseBindableViewModel : BindableBase
    {
    }
}
