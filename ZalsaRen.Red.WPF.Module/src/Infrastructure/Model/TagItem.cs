/*
 * Wraps an AnnotationTag with a check flag for binding; both setters go through SetProperty, so
 * views are notified only when a value actually changes.
 */
using ZalsaRen.Red.Common.BusinessModel;
using Microsoft.Practices.Prism.Mvvm;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.Model
{
    /// <summary>
    /// Tag item
    /// </summary>
    public class TagItem : BindableBase
    {
        #region Binding
        private AnnotationTag tag;
        public AnnotationTag Tag
        {
            get { return tag; }
            set { SetProperty(ref tag, value); }
        }

        private bool isCheck;
        public bool IsCheck
        {
            get { return isCheck; }
            set { SetProperty(ref isCheck, value); }
        } 
        #endregion
    }
}
