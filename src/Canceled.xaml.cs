/*
 * A user control whose only code loads its XAML markup in the constructor.
 */
using System.Windows.Controls;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// Canceled.xaml 的交互逻辑
    /// </summary>
    public partial class Canceled : UserControl
    {
        public Canceled()
        {
            InitializeComponent();
        }
    }
}
