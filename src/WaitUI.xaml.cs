/*
 * Defines a WPF window whose constructor only loads its XAML-declared content.
 */
using System.Windows;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// WaitUI.xaml 的交互逻辑
    /// </summary>
    public partial class WaitUI : Window
    {
        public WaitUI()
        {
            InitializeComponent();
        }
    }
}
