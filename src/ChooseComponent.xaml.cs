/*
 * A user control with no logic of its own; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// ChooseComponent.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseComponent : UserControl
    {
        public ChooseComponent()
        {
            InitializeComponent();
        }
    }
}
