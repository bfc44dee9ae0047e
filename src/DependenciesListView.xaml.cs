/*
 * Builds the list of dependencies that the installer displays. The list starts with PostgreSQL 10
 * and then adds one entry for each bootstrapper engine numeric variable that reads 0.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// DependenciesListView.xaml 的交互逻辑
    /// </summary>
    public partial class DependenciesListView : UserControl
    {
        public DependenciesListView()
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:View.DependenciesListView():");

            // InitializeComponent creates DependenciesListBox, so it must run before ItemsSource
            // is assigned at the end.
            this.InitializeComponent();

            var NumericVariables = GCBootstrapperApplication.Model.Engine.NumericVariables;
            List<string> dependenciesList = new List<string>
            {
                "PostgreSQL 10"
            };
            // A value of 0 means the component was not detected and is listed. Any non-zero value
            // leaves it out.
            if(NumericVariables["NetCoreExist"] == 0)
            {
                dependenciesList.Add("Microsoft .NET Core 6.0.3 - Windows Server Hosting");
            }
            if(NumericVariables["VC2015_2022x64Installed"] == 0)
            {
                dependenciesList.Add("Microsoft Visual C++ 2015-2022 Redistributable");
            }
            // The 2015 runtime is listed only when both flags are 0. For example, with
            // NetCoreExist=1, VC2015_2022x64Installed=0, VCx64Exist=0, VCConfirmExist=1 and
            // VC2013x64Exist=0, the list becomes PostgreSQL 10, the 2015-2022 redistributable and
            // the 2013 redistributable.
            if(NumericVariables["VCx64Exist"] == 0 && NumericVariables["VCConfirmExist"] == 0)
            {
                dependenciesList.Add("Microsoft Visual C++ 2015 Redistributable");
            }
            if (NumericVariables["VC2013x64Exist"] == 0)
            {
                dependenciesList.Add("Microsoft Visual C++ 2013 Redistributable");
            }
            // The list is built once, in the constructor. Later changes to engine variables do not
            // update it.
            this.DependenciesListBox.ItemsSource = dependenciesList;
        }
    }
}
