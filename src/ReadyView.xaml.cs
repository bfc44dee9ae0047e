/*
 * Code-behind for the ready view that turns its two shortcut checkboxes into "TRUE" or "FALSE"
 * strings on the shared Model, which stores them in engine variables.
 */
using System.Windows;
using DortaLioApplication = GrapeCity.Bootstrapper.GCBootstrapperApplication;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// Interaction logic for ReadyView.xaml.
    /// </summary>
    public partial class ReadyView
    {
        public ReadyView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        
        /// <summary>
        /// Handlers write uppercase strings matching the Model getter's "TRUE" default, so an
        /// untouched checkbox and a checked one give the same value.
        /// </summary>
        private void DesktopShortcut_Checked(object sender, RoutedEventArgs e)
        {
            DortaLioApplication.Model.IsDragonflyDesktopShortcut = "TRUE";
        }

        private void DesktopShortcut_UnChecked(object sender, RoutedEventArgs e)
        {
            DortaLioApplication.Model.IsDragonflyDesktopShortcut = "FALSE";
        }

        private void StartMenuShortcut_Checked(object sender, RoutedEventArgs e)
        {
            DortaLioApplication.Model.IsDragonflyStartMenuShortcut = "TRUE";
        }

        private void StartMenuShortcut_UnChecked(object sender, RoutedEventArgs e)
        {
            DortaLioApplication.Model.IsDragonflyStartMenuShortcut = "FALSE";
        }
    }
}
