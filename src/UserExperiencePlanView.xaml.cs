/*
 * A draggable window with a license viewer. Constructing it enables agreement printing in the
 * shared view model, and once the native handle exists it applies the button change. Every key
 * sent to the viewer is logged, and F3 and Ctrl+F are kept from it.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// UserExperiencePlanView.xaml 的交互逻辑
    /// </summary>
    public partial class UserExperiencePlanView : Window
    {
        public UserExperiencePlanView()
        {
            InitializeComponent();
            // Hooked before the window is shown, so the handler runs once its HWND is created, the
            // earliest point at which native calls on it can succeed.
            this.SourceInitialized += Window_SourceInitialized;
            GCBootstrapperApplication.ViewModel.PrintAgreementEnabled = true;
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            NativeMethods.DisableButtons(this);
        }

        private void Background_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void viewer_LicViewer_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            GCBootstrapperApplication.Model.Bootstrapper.Engine.Log(LogLevel.Verbose, "Check:" + nameof(UserExperiencePlanView) + "." + nameof(viewer_LicViewer_PreviewKeyDown) + "():" + e.Key);
            GCBootstrapperApplication.Model.Bootstrapper.Engine.Log(LogLevel.Verbose, "Check:" + nameof(UserExperiencePlanView) + "." + nameof(viewer_LicViewer_PreviewKeyDown) + "():" + e.SystemKey);
            // Modifiers must be exactly Control, so Ctrl+Shift+F still reaches the viewer;
            // handling the preview event stops the key before the viewer's own KeyDown.
            if (e.Key == System.Windows.Input.Key.F3 || (e.Key == System.Windows.Input.Key.F && System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control))
            {
                e.Handled = true;
            }
        }
    }
}
