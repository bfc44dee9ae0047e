using System.Windows.Controls;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// Finish.xaml 的交互逻辑
    /// </summary>
    public partial class Finish : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Finish"/> class.
        /// </summary>
        public Finish()
        {
            // InitializeComponent loads the XAML and must precede any use of named elements.
            InitializeComponent();
        }
    }
}
