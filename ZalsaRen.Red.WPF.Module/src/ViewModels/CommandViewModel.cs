/*
 * Exposes the header and menu actions as ICommand properties for views to bind to. Each is a Prism
 * DelegateCommand wrapping a HeaderViewModel method. Every getter builds its command only while
 * the backing field is null, then returns the cached object on every later read. The class holds
 * no other state: the behaviour lives in the HeaderViewModel methods, and most getters take that
 * view model from HeaderViewModel.GetInstance() at first read.
 */
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;

namespace ZalsaRen.Red.WPF.Module.ViewModels
{
    /// <summary>
    /// Header and menu commands, each made on first read and reused after that.
    /// </summary>
    public class CommandViewModel
    {
        /// <summary>
        /// The backing fields stay null until their property is first read. No code here resets
        /// them, so one command object serves each property for the life of this instance.
        /// </summary>
        ICommand _deleteDLFromMenuCommand;
        ICommand _signOutClick, _exitClick, _exitTrayClick, _exitMenuClick, _signOutMenu;
        ICommand _organizeLooseLeaf, _contactUsMenuItemCommand, _fAQMenuItemCommand, _showGuidCommand;
        ICommand _termsAndConditionsMenuItemCommand, _aboutZalsaRenMenuItemCommand, _aboutDigitalLooseLeafMenuItemCommand;

        public ICommand DeleteDLFromMenuCommand
        {
            get
            {
                // This is the only typed command in the class. The binding's command parameter is
                // handed to DeleteDLFromPopUp as a PublicationViewModel, so the view must pass the
                // publication being deleted.
                if (_deleteDLFromMenuCommand == null) { _deleteDLFromMenuCommand = new DelegateCommand<PublicationViewModel>(HeaderViewModel.GetInstance().DeleteDLFromPopUp); }
                return _deleteDLFromMenuCommand;
            }
        }

        public ICommand SignoutClick
        {
            get
            {
                // Unlike the other getters, this one binds SignOut to a HeaderViewModel made here
                // with its constructor rather than one from GetInstance. Whatever state SignOut
                // reads is that new object's.
                if (_signOutClick == null) { _signOutClick = new DelegateCommand(new HeaderViewModel().SignOut); }
                return _signOutClick;
            }
        }

        public ICommand ExitClick
        {
            get
            {
                // The HeaderViewModel instance is taken when the command is first read, and the
                // command stays bound to it.
                if (_exitClick == null) { _exitClick = new DelegateCommand(HeaderViewModel.GetInstance().Exit); }
                return _exitClick;
            }
        }

        public ICommand ExitTrayClick
        {
            get
            {
                if (_exitTrayClick == null) { _exitTrayClick = new DelegateCommand(HeaderViewModel.GetInstance().ExitTrayClick); }
                return _exitTrayClick;
            }
        }

        public ICommand ExitMenuClick
        {
            get
            {
                // The delegate is captured once, so if GetInstance later returns a different
                // object, this command still calls the method on the first one.
                if (_exitMenuClick == null) { _exitMenuClick = new DelegateCommand(HeaderViewModel.GetInstance().ExitMenuPopup); }
                return _exitMenuClick;
            }
        }

        public ICommand SignOutMenu
        {
            get
            {
                if (_signOutMenu == null) { _signOutMenu = new DelegateCommand(HeaderViewModel.GetInstance().SignoutPopUp); }
                return _signOutMenu;
            }
        }

        public ICommand OrganizeLooseLeaf
        {
            get
            {
                if (_organizeLooseLeaf == null) { _organizeLooseLeaf = new DelegateCommand(HeaderViewModel.GetInstance().OrganizeLooseleafWindow); }
                return _organizeLooseLeaf;
            }
        }

        public ICommand ContactUsMenuItemCommand
        {
            get
            {
                // A DelegateCommand built without a canExecute delegate reports itself executable,
                // so the command itself never disables these menu items.
                if (_contactUsMenuItemCommand == null) { _contactUsMenuItemCommand = new DelegateCommand(HeaderViewModel.GetInstance().ShowContactUs); }

                return _contactUsMenuItemCommand;
            }
        }

        public ICommand FAQMenuItemCommand
        {
            get
            {
                if (_fAQMenuItemCommand == null) { _fAQMenuItemCommand = new DelegateCommand(HeaderViewModel.GetInstance().ShowFAQWindow); }

                return _fAQMenuItemCommand;
            }
        }

        public ICommand ShowGuidCommand
        {
            get
            {
                if (_showGuidCommand == null) { _showGuidCommand = new DelegateCommand(HeaderViewModel.GetInstance().ShowGuidWindow); }
                return _showGuidCommand;
            }
        }

        public ICommand TermsAndConditionsMenuItemCommand
        {
            get
            {
                if (_termsAndConditionsMenuItemCommand == null) { _termsAndConditionsMenuItemCommand = new DelegateCommand(HeaderViewModel.GetInstance().ShowTermsAndConditions); }
                return _termsAndConditionsMenuItemCommand;
            }
        }

        public ICommand AboutZalsaRenMenuItemCommand
        {
            get
            {
                if (_aboutZalsaRenMenuItemCommand == null) { _aboutZalsaRenMenuItemCommand = new DelegateCommand(HeaderViewModel.GetInstance().ShowAboutLNWindow); }

                return _aboutZalsaRenMenuItemCommand;
            }
        }

        public ICommand AboutDigitalLooseLeafMenuItemCommand
        {
            get
            {
                // If GetInstance throws during the first read, the assignment never happens and
                // the field stays null, so the next read tries again.
                if (_aboutDigitalLooseLeafMenuItemCommand == null) { _aboutDigitalLooseLeafMenuItemCommand = new DelegateCommand(HeaderViewModel.GetInstance().ShowLNRedWindow); }

                return _aboutDigitalLooseLeafMenuItemCommand;
            }
        }
    }
}
