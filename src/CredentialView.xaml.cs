/*
 * Code-behind for a credential form with two password fields, new and confirm, each of which can
 * toggle between a masked PasswordBox and a plain TextBox that sit in the same place. Each field
 * has three handlers: a show handler, a hide handler and a PasswordChanged handler. Show copies
 * the masked value into the text box and swaps visibility. Hide copies the text box back into the
 * PasswordBox. PasswordChanged keeps the text box current while the user types masked.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// CredentialView.xaml 的交互逻辑
    /// </summary>
    public partial class CredentialView : UserControl
    {
        public CredentialView()
        {
            // Logs entry before InitializeComponent, so the trace appears even if loading the XAML
            // throws.
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:CredentialView.ctor");
            this.InitializeComponent();
        }

        private void Show_NewPassword(object sender, MouseButtonEventArgs e)
        {

            // The copy has to come before the swap, otherwise the text box would show a stale
            // value. Typing done in the text box reaches the PasswordBox only when the matching
            // hide handler runs.
            this.NewPasswordTextBox.Text = this.NewPasswordPasswordBox.Password;
            this.NewPasswordTextBox.Visibility = Visibility.Visible;
            this.NewPasswordPasswordBox.Visibility = Visibility.Collapsed;
            // Keyboard focus goes to a separate virtual text box, not to either password input.
            this.NewPasswordVirtualTextBox.Focus();
            this.NewPasswordShowImage.Visibility = Visibility.Collapsed;
            this.NewPasswordHideImage.Visibility = Visibility.Visible;
        }

        private void Hide_NewPassword(object sender, MouseButtonEventArgs e)
        {
            // Setting Password raises PasswordChanged, which writes the same text back into the
            // text box. The round trip leaves both controls equal.
            this.NewPasswordPasswordBox.Password = this.NewPasswordTextBox.Text;
            this.NewPasswordTextBox.Visibility = Visibility.Collapsed;
            this.NewPasswordPasswordBox.Visibility = Visibility.Visible;
            this.NewPasswordVirtualTextBox.Focus();
            this.NewPasswordShowImage.Visibility = Visibility.Visible;
            this.NewPasswordHideImage.Visibility = Visibility.Collapsed;
        }
        private void PasswordBox_NewPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Mirrors each masked edit so that revealing the password never shows an old value.
            this.NewPasswordTextBox.Text = this.NewPasswordPasswordBox.Password;
        }

        private void Show_ConfirmNewPassword(object sender, MouseButtonEventArgs e)
        {

            // Same reveal sequence as the new-password field, applied to the confirm controls.
            this.ConfirmNewPasswordTextBox.Text = this.ConfirmNewPasswordPasswordBox.Password;
            this.ConfirmNewPasswordTextBox.Visibility = Visibility.Visible;
            this.ConfirmNewPasswordPasswordBox.Visibility = Visibility.Collapsed;
            this.ConfirmNewPasswordVirtualTextBox.Focus();
            this.ConfirmNewPasswordShowImage.Visibility = Visibility.Collapsed;
            this.ConfirmNewPasswordHideImage.Visibility = Visibility.Visible;
        }

        private void Hide_ConfirmNewPassword(object sender, MouseButtonEventArgs e)
        {
            // Carries edits made while the confirm password was revealed back into the
            // PasswordBox.
            this.ConfirmNewPasswordPasswordBox.Password = this.ConfirmNewPasswordTextBox.Text;
            this.ConfirmNewPasswordTextBox.Visibility = Visibility.Collapsed;
            this.ConfirmNewPasswordPasswordBox.Visibility = Visibility.Visible;
            this.ConfirmNewPasswordVirtualTextBox.Focus();
            this.ConfirmNewPasswordShowImage.Visibility = Visibility.Visible;
            this.ConfirmNewPasswordHideImage.Visibility = Visibility.Collapsed;
        }
        private void PasswordBox_ConfirmNewPasswordChanged(object sender, RoutedEventArgs e)
        {
            this.ConfirmNewPasswordTextBox.Text = this.ConfirmNewPasswordPasswordBox.Password;
        }
    }
}
