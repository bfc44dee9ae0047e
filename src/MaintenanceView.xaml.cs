/*
 * A user control with no behaviour in code; the constructor loads its XAML markup.
 */
using System.Windows.Controls;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// MaintenanceView.xaml 的交互逻辑
    /// </summary>
    public partial class MaintenanceView : UserControl
    {
        public MaintenanceView()
        {
            InitializeComponent();
        }
    }
}
