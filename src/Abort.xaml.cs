using System.Windows.Controls;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// Abort.xaml 的交互逻辑
    /// </summary>
    public partial class Abort : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Abort"/> class.
        /// </summary>
        public Abort()
        {
            // InitializeComponent loads the XAML, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
