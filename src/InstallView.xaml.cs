/*
 * A user control that loads its XAML and, from two click handlers, opens the agreement and user
 * experience plan windows as modal dialogs owned by the window holding it.
 */
using System.Windows;
using System.Windows.Controls;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// InstallView.xaml 的交互逻辑
    /// </summary>
    public partial class InstallView : UserControl
    {
        public InstallView()
        {
            InitializeComponent();
        }

        private void Agreement_Click(object sender, RoutedEventArgs e)
        {
            new AgreementView { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void UserExperiencePlan_Click(object sender, RoutedEventArgs e)
        {
            new UserExperiencePlanView { Owner = Window.GetWindow(this) }.ShowDialog();
        }
    }
}
