/*
 * A user control whose code-behind holds no logic beyond loading the XAML markup that defines its
 * content.
 */
using System.Windows.Controls;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// ConfigurationInformationView.xaml 的交互逻辑
    /// </summary>
    public partial class ConfigurationInformationView : UserControl
    {
        public ConfigurationInformationView()
        {
            InitializeComponent();
        }
    }
}
