/*
 * Code-behind for the user registration view. It only logs construction and loads its XAML, and it
 * declares no handlers of its own.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// UserRegistrationView.xaml 的交互逻辑
    /// </summary>
    public partial class UserRegistrationView : UserControl
    {
        public UserRegistrationView()
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:UserRegistrationView.ctor");
            this.InitializeComponent();
        }
    }
}
