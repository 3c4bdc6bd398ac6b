/*
 * Steps the reader's content font size through HtmlTools.FONTSIZE_LIST, treating each entry's ID
 * as its index and keeping IDs within 0 to 3. The header menu commands call the parameterless
 * methods, while the zoom key events reach the int overloads, which also require the matching
 * enabled flag. Each step saves the new ID through SettingsUtil and recomputes both flags with
 * SetZoomItemViewState(true). It then publishes ContentFontSizeChangeEvent with the new size.
 * Zooming starts disabled until a content page calls SetZoomItemViewState(true), which also loads
 * CurrentFont from the saved setting.
 */
namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    using ZalsaRen.Red.Common.Business;
    using ZalsaRen.Red.Common.HelpClass;
    using ZalsaRen.Red.WPF.Module.Events;
    using ZalsaRen.Red.WPF.Module.Infrastructure.Helper;
    using ZalsaRen.Red.WPF.Module.Infrastructure.Model;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Mvvm;
    using Microsoft.Practices.Prism.PubSubEvents;
    using System.Windows.Input;

    /// <summary>
    /// Publication setting view model
    /// </summary>
    public class PublicationSettingViewModel : BindableBase
    {
        #region Define Private Variable

        /// <summary>
        /// Off content pages both flags are false; on a content page each is false only at its own
        /// end of the range, zoom-out at ID 0 and zoom-in at ID 3.
        /// </summary>
        private bool zoomInEnabled;
        private bool zoomOutEnabled;
        private FontMenuItem currentFont;
        /// <summary>
        /// Created on the first read of the command property and reused afterwards, so every
        /// binding gets the same instance.
        /// </summary>
        private ICommand _zoomInMenuItemCommand;
        private ICommand _zoomOutMenuItemCommand;

        #endregion

        #region Define Public Variable

        /// <summary>
        /// Gets or sets the ZoomInEnabled.
        /// </summary>
        public bool ZoomInEnabled
        {
            get { return zoomInEnabled; }

            set { SetProperty(ref zoomInEnabled, value); }
        }

        /// <summary>
        /// Gets or sets the ZoomOutEnabled.
        /// </summary>
        public bool ZoomOutEnabled
        {
            get { return zoomOutEnabled; }

            set { SetProperty(ref zoomOutEnabled, value); }
        }

        /// <summary>
        /// Gets or sets the CurrentFont.
        /// </summary>
        public FontMenuItem CurrentFont
        {
            get { return currentFont; }

            set { SetProperty(ref currentFont, value); }
        }

        /// <summary>
        /// Gets ZoomInMenuItemCommand
        /// </summary>
        public ICommand ZoomInMenuItemCommand
        {
            get
            {
                if (_zoomInMenuItemCommand == null)
                {
                    _zoomInMenuItemCommand = new DelegateCommand(ContentFontSizeIncrease);
                }

                return _zoomInMenuItemCommand;
            }
        }

        /// <summary>
        /// Gets ZoomOutMenuItemCommand
        /// </summary>
        public ICommand ZoomOutMenuItemCommand
        {
            get
            {
                if (_zoomOutMenuItemCommand == null)
                {
                    _zoomOutMenuItemCommand = new DelegateCommand(ContentFontSizedecrease);
                }

                return _zoomOutMenuItemCommand;
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Initializes a new instance of the <see cref="PublicationSettingViewModel"/> class.
        /// </summary>
        public PublicationSettingViewModel()
        {
            // Starts with both directions disabled and CurrentFont unset; a content page must call
            // SetZoomItemViewState(true) to load the saved size.
            SetZoomItemViewState(false);
            var eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>();
            eventAggregator.GetEvent<ZoomInKeyEnterEvent>().Subscribe(this.ContentFontSizeIncrease);
            eventAggregator.GetEvent<ZoomOutKeyEnterEvent>().Subscribe(this.ContentFontSizedecrease);
        }

        /// <summary>
        /// Uses the saved value from SettingsUtil directly as a FONTSIZE_LIST index, then enables
        /// each direction unless the current ID sits at that end. For example, ID 0 disables only
        /// zoom-out, ID 3 only zoom-in, and ID 1 or 2 enables both.
        /// </summary>
        public void SetZoomItemViewState(bool IsContentPage)
        {
            if (IsContentPage)
            {
                var index = AppServiceBase<SettingsUtil>.Instance.GetFontSize();
                this.CurrentFont = HtmlTools.FONTSIZE_LIST[index];

                if (this.CurrentFont.ID == 0)
                {
                    this.ZoomOutEnabled = false;
                }
                else
                {
                    this.ZoomOutEnabled = true;
                }

                if (this.CurrentFont.ID == 3)
                {
                    this.ZoomInEnabled = false;
                }
                else
                {
                    this.ZoomInEnabled = true;
                }
            }
            else
            {
                // CurrentFont keeps its last value here; only the two flags are cleared.
                this.ZoomInEnabled = false;
                this.ZoomOutEnabled = false;
            }
        }

        /// <summary>
        /// Executes UserControlWPFContentFontSizeIncrease
        /// </summary>
        public void ContentFontSizeIncrease()
        {
            // Steps one entry up, e.g. ID 1 becomes FONTSIZE_LIST[2]. The new ID is saved so a
            // later SetZoomItemViewState reload finds it, the flags are recomputed, then
            // subscribers get the new Size.
            if (CurrentFont.ID < 3)
            {
                CurrentFont = HtmlTools.FONTSIZE_LIST[CurrentFont.ID + 1];
                AppServiceBase<SettingsUtil>.Instance.SaveFontSize(CurrentFont.ID);
                this.SetZoomItemViewState(true);

                this.ContentFontSizeChangedEventPublish(currentFont.Size);
            }
        }

        /// <summary>
        /// Executes UserControlWPFContentFontSizedecrease
        /// </summary>
        public void ContentFontSizedecrease()
        {
            // Mirror of the increase: ID 2 becomes FONTSIZE_LIST[1]; at ID 0 nothing changes and
            // no event is published.
            if (CurrentFont.ID > 0)
            {
                CurrentFont = HtmlTools.FONTSIZE_LIST[CurrentFont.ID - 1];
                AppServiceBase<SettingsUtil>.Instance.SaveFontSize(CurrentFont.ID);
                this.SetZoomItemViewState(true);

                this.ContentFontSizeChangedEventPublish(currentFont.Size);
            }
        }

        /// <summary>
        /// This overload has an int parameter so it can be subscribed to the key events, which
        /// carry a payload; the payload is ignored. Like the header buttons, the keys zoom only
        /// while zooming is enabled, that is on a content page, where CurrentFont is set.
        /// </summary>
        public void ContentFontSizeIncrease(int id = 0)
        {
            // The flag is tested first, so off a content page CurrentFont is never read, even
            // while it is still unset.
            if (ZoomInEnabled && CurrentFont.ID < 3)
            {
                CurrentFont = HtmlTools.FONTSIZE_LIST[CurrentFont.ID + 1];
                AppServiceBase<SettingsUtil>.Instance.SaveFontSize(CurrentFont.ID);
                this.SetZoomItemViewState(true);
                ContentFontSizeChangedEventPublish(currentFont.Size);
            }
        }

        public void ContentFontSizedecrease(int id = 0)
        {
            // Same guard for zoom-out; ZoomOutEnabled is false at ID 0 as well as on pages other
            // than content pages.
            if (ZoomOutEnabled && CurrentFont.ID > 0)
            {
                this.CurrentFont = HtmlTools.FONTSIZE_LIST[CurrentFont.ID - 1];
                AppServiceBase<SettingsUtil>.Instance.SaveFontSize(CurrentFont.ID);
                this.SetZoomItemViewState(true);
                this.ContentFontSizeChangedEventPublish(currentFont.Size);
            }
        }

        private void ContentFontSizeChangedEventPublish(double FontSize)
        {
            // Resolves the aggregator on each call rather than keeping one; subscribers receive
            // the new font's Size value, not its ID.
            var eventAggregator = IoCContainer.Instance.ResolveInterface<IEventAggregator>();
            eventAggregator.GetEvent<ContentFontSizeChangeEvent>().Publish(FontSize);
        }

        #endregion
    }
}
