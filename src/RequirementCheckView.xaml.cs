/*
 * Checks the registry for SQL Server, IIS and .NET Framework when the view loads, writes each
 * result to the shared ViewModel, and combines them into RequirementCheckPassed. The SQL radio
 * buttons can stand in for a missing SQL Server, and each flag change is followed by
 * RefreshNextButtonStatus so the combined flag stays current; unloading the view sets the combined
 * flag to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using DortaLioApplication = GrapeCity.Bootstrapper.GCBootstrapperApplication;

namespace GrapeCity.Bootstrapper
{
    public partial class RequirementCheckView : UserControl
    {
        public RequirementCheckView()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // SQL Server counts as found if either the 64-bit or the 32-bit registry view has a
            // qualifying instance; the 32-bit lookup runs only when the first one fails.
            DortaLioApplication.ViewModel.SQLServerCheckPassed = CheckSQLServer(RegWow64Options.KEY_WOW64_64KEY)
                || CheckSQLServer(RegWow64Options.KEY_WOW64_32KEY);
            DortaLioApplication.ViewModel.IISCheckPassed = CheckIIS();
            DortaLioApplication.ViewModel.NetFrameworkCheckPassed = CheckNetFramework();
            RefreshNextButtonStatus();
        }

        private void RefreshNextButtonStatus()
        {
            // The SQL part reduces to SQLServerCheckPassed or CustomSQLCheckPassed, e.g. no SQL
            // Server found but UseExistingSQL chosen still passes; IIS and .NET must have passed
            // as well.
            DortaLioApplication.ViewModel.RequirementCheckPassed
                = (DortaLioApplication.ViewModel.SQLServerCheckPassed || (!DortaLioApplication.ViewModel.SQLServerCheckPassed && DortaLioApplication.ViewModel.CustomSQLCheckPassed))
                && DortaLioApplication.ViewModel.IISCheckPassed
                && DortaLioApplication.ViewModel.NetFrameworkCheckPassed;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Dispatch is by control Name, so renaming a radio button in XAML stops its case from
            // matching; any other name leaves the flags unchanged but still refreshes.
            string radioButtonName = (sender as RadioButton).Name;
            switch (radioButtonName)
            {
                case "InstallNewSQL":
                    DortaLioApplication.ViewModel.CustomSQLCheckPassed = false;
                    break;
                case "UseExistingSQL":
                    DortaLioApplication.ViewModel.CustomSQLCheckPassed = true;
                    break;
            }
            RefreshNextButtonStatus();
        }

        private bool CheckSQLServer(RegWow64Options options)
        {
            using (RegistryKey key = Util.OpenSubKey(Registry.LocalMachine, @"SOFTWARE\Microsoft\Microsoft SQL Server", false, options))
            {
                if (key == null)
                {
                    return false;
                }
                foreach (string item in key.GetSubKeyNames())
                {
                    // Only subkeys with the MSSQL prefix are inspected; a Setup Version with major
                    // 10 or more passes, e.g. 11.0.2100.60 passes and 9.00.1399 fails, and a value
                    // that Version cannot parse throws out of the method.
                    if (item.StartsWith("MSSQL"))
                    {
                        using (RegistryKey subKey = key.OpenSubKey(item + @"\Setup"))
                        {
                            if (subKey != null)
                            {
                                object obj = subKey.GetValue("Version");
                                if (obj != null && new Version(obj.ToString()).Major >= 10)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        private bool CheckIIS()
        {
            bool isSubKeyExit1 = IsIISExist(@"SYSTEM\CurrentControlSet\Services\W3SVC\Parameters");
            bool isSubKeyExit2 = IsIISExist(@"SOFTWARE\Microsoft\InetStp");

            // The non-short-circuit | runs both lookups; either key having a MajorVersion value is
            // enough.
            return isSubKeyExit1 | isSubKeyExit2;
        }

        private bool IsIISExist(string registryKeyPath)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryKeyPath))
            {
                if (key != null)
                {
                    object obj = key.GetValue("MajorVersion");
                    return obj != null ? true : false;
                }
            }
            return false;
        }

        private bool CheckNetFramework()
        {
            // Reads the v4 Full setup key in the process's default registry view, unlike the SQL
            // check, which asks for both views.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
            {
                if (key != null)
                {
                    object obj = key.GetValue("Version");
                    if (obj != null)
                    {
                        Version installedVersion = new Version(obj.ToString());
                        // Requires major at least 4 and minor at least 5, e.g. 4.5.51209 and
                        // 4.8.03761 pass while 4.0.30319 fails.
                        if (installedVersion.Major >= 4 && installedVersion.Minor >= 5)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Leaving the view sets the combined flag to true whatever the individual check
            // results were.
            DortaLioApplication.ViewModel.RequirementCheckPassed = true;
        }
    }
}
