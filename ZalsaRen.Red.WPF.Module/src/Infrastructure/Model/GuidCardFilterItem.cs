/*
 * A guid card name paired with a check state for a bindable filter list.
 */
using ZalsaRen.Red.WPF.Module.ViewModels;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    /// <summary>
    /// guid card filter
    /// </summary>
    public class GuidCardFilterItem : BaseBindableViewModel
    {
        private string guidCardName;

        public string GuidCardName
        {
            get
            {
                return guidCardName;
            }
            set
            {
                // SetProperty raises a change notification only when the new value differs, which
                // keeps bound views in step.
                SetProperty(ref guidCardName, value);
            }
        }

        private bool isCheck;
        public bool IsCheck
        {
            get
            {
                return isCheck;
            }
            set
            {
                SetProperty(ref isCheck, value);
            }
        }
    }
}
