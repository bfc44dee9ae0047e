/*
 * A user control with no behaviour in code; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// ChooseMode.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseMode : UserControl
    {
        public ChooseMode()
        {
            InitializeComponent();
        }
    }
}
