/*
 * Code-behind for a database options form with two password inputs: the P controls and the Service
 * controls. Each input toggles between a masked PasswordBox and a plain TextBox. Show handlers
 * copy the masked value out and reveal the text box. Hide handlers copy the text box back into the
 * PasswordBox and mask it again. PasswordChanged handlers keep the text box synchronized while the
 * masked box is being edited.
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
    /// DatabaseOptionsView.xaml 的交互逻辑
    /// </summary>
    public partial class DatabaseOptionsView : UserControl
    {
        public DatabaseOptionsView()
        {
            // Logs entry before the XAML is loaded, so the trace is written even if loading fails.
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:DatabaseOptionsView.ctor");
            this.InitializeComponent();
        }

        private void Show_Password(object sender, MouseButtonEventArgs e)
        {
            
            // Copies the value before showing the text box, so the revealed text matches what was
            // typed masked.
            this.PTextBox.Text = this.PPasswordBox.Password;
            this.PTextBox.Visibility = Visibility.Visible;
            this.PPasswordBox.Visibility = Visibility.Collapsed;
            // Focus moves to a separate virtual text box rather than to either visible input.
            this.VirtualTextBox.Focus();
            this.ShowImage.Visibility = Visibility.Collapsed;
            this.HideImage.Visibility = Visibility.Visible;
        }

        private void Hide_Passwordd(object sender, MouseButtonEventArgs e)
        {
            // Edits made in the revealed text box live only there until this line copies them
            // back. The copy raises PasswordChanged, which writes the same value back into the
            // text box.
            this.PPasswordBox.Password = this.PTextBox.Text;
            this.PTextBox.Visibility = Visibility.Collapsed;
            this.PPasswordBox.Visibility = Visibility.Visible;
            this.VirtualTextBox.Focus();
            this.ShowImage.Visibility = Visibility.Visible;
            this.HideImage.Visibility = Visibility.Collapsed;
        }

        private void Service_Password_Show_Password(object sender, MouseButtonEventArgs e)
        {

            // Same reveal sequence as the P field, applied to the Service controls.
            this.ServiceTextBox.Text = this.ServicePasswordBox.Password;
            this.ServiceTextBox.Visibility = Visibility.Visible;
            this.ServicePasswordBox.Visibility = Visibility.Collapsed;
            this.ServiceVirtualTextBox.Focus();
            this.ServicePasswordShowImage.Visibility = Visibility.Collapsed;
            this.ServicePasswordHideImage.Visibility = Visibility.Visible;
        }

        private void Service_Password_Hide_Passwordd(object sender, MouseButtonEventArgs e)
        {
            // Writes the revealed Service text back before masking, so those edits are kept.
            this.ServicePasswordBox.Password = this.ServiceTextBox.Text;
            this.ServiceTextBox.Visibility = Visibility.Collapsed;
            this.ServicePasswordBox.Visibility = Visibility.Visible;
            this.ServiceVirtualTextBox.Focus();
            this.ServicePasswordShowImage.Visibility = Visibility.Visible;
            this.ServicePasswordHideImage.Visibility = Visibility.Collapsed;
        }
        private void PPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Keeps the hidden text box in step with each masked keystroke.
            this.PTextBox.Text = this.PPasswordBox.Password;
        }
        private void ServicePasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            this.ServiceTextBox.Text = this.ServicePasswordBox.Password;
        }
    }
}
