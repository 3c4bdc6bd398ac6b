/*
 * Login view whose Enter-key handlers run the same commands as the buttons, choosing between
 * login, password reset and password change from the view model's state. The key handlers are
 * attached only when a view model is passed in. Every text change in the account box is sent,
 * trimmed, to the view model's CheckAccountPassword. The close button shuts down the whole
 * application.
 */
using ZalsaRen.Red.WPF.Module.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalsaRen.Red.WPF.Module.Views
{
    /// <summary>
    /// Interaction logic for LoginPage.xaml
    /// </summary>
    public partial class LoginPage : UserControl
    {
        public LoginPage(LoginPageViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
            if (viewModel != null)
            {
                this.EmailBox.KeyUp += (sender, args) =>
                {
                    if (args.Key == Key.Return && viewModel != null)
                    {
                        // Pushes the box's current text into the view model before the command
                        // runs, so the command does not see a value the binding has not yet
                        // written.
                        this.EmailBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                        if (viewModel.IsLogin)
                        {
                            // IsLogin is checked first, so when both flags are true Enter logs in.
                            this.LoginBtn.Command.Execute(null);
                        }
                        else if (viewModel.IsResetPassword)
                        {
                            this.ResetPwdBtn.Command.Execute(null);
                        }
                    }
                };
                this.PwdBox.KeyUp += (sender, args) =>
                {
                    if (args.Key == Key.Return && viewModel != null)
                    {
                        this.LoginBtn.Focus();
                        if (viewModel.IsLogin)
                        {
                            this.LoginBtn.Command.Execute(null);
                        }
                        else if (viewModel.IsResetPassword)
                        {
                            this.ResetPwdBtn.Command.Execute(null);
                        }
                    }
                };
                this.NewPwdBox.KeyUp += (sender, args) =>
                    {
                        // Enter in either new-password box runs the change-password command only
                        // while that popup is shown.
                        if (args.Key == Key.Return && viewModel != null && viewModel.ShowChangePasswordPopup)
                        {
                            this.ChangePwdBtn.Command.Execute(null);
                        }
                    };
                this.PwdConfirmBox.KeyUp += (sender, args) =>
                    {
                        if (args.Key == Key.Return && viewModel != null && viewModel.ShowChangePasswordPopup)
                        {
                            this.ChangePwdBtn.Focus();
                            this.ChangePwdBtn.Command.Execute(null);
                        }
                    };

            }
        }


        private void ApplicationClose(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void CancelChagePassword(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the bound flag turns false, both new-password boxes are emptied so a reopened
            // change-password form starts blank; e.NewValue must be a bool or the cast throws.
            if (!(bool)e.NewValue)
            {
                this.NewPwdBox.Password = string.Empty;
                this.PwdConfirmBox.Password = string.Empty;
            }
        }

        private void CheckAccountPassword(object sender, TextChangedEventArgs e)
        {
            var viewModel = this.DataContext as LoginPageViewModel;
            viewModel.CheckAccountPassword((sender as TextBox).Text.Trim());
        }
    }
}
