/*
 * A draggable window around a license viewer. Constructing it turns on agreement printing in the
 * shared view model. It logs every key sent to the viewer and keeps F3 and Ctrl+F from reaching
 * the viewer.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// AgreementView.xaml 的交互逻辑
    /// </summary>
    public partial class AgreementView : Window
    {
        public AgreementView()
        {
            InitializeComponent();
            // SourceInitialized fires once the native window handle exists, so DisableButtons can
            // act on it; attaching the handler here makes it run before the window first appears.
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
            GCBootstrapperApplication.Model.Bootstrapper.Engine.Log(LogLevel.Verbose, "Check:" + nameof(AgreementView) + "." + nameof(viewer_LicViewer_PreviewKeyDown) + "():" + e.Key);
            // SystemKey is logged as well because Key reads System when Alt is involved, which
            // hides the real key.
            GCBootstrapperApplication.Model.Bootstrapper.Engine.Log(LogLevel.Verbose, "Check:" + nameof(AgreementView) + "." + nameof(viewer_LicViewer_PreviewKeyDown) + "():" + e.SystemKey);
            if (e.Key == System.Windows.Input.Key.F3 || (e.Key == System.Windows.Input.Key.F && System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control))
            {
                e.Handled = true;
            }
        }
    }
}
