/*
 * Exposes the install folder and the edition to install as properties stored in the Burn engine's
 * string variables, so values chosen in the UI are the ones the engine sees. Each getter logs the
 * current value, writes a default back when the variable is missing or empty, and then returns the
 * stored value. EnsureInstallPathByOldPath can replace the folder with one derived from an
 * existing service installation.
 */
using System;
using System.IO;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GrapeCity.Bootstrapper
{
    public partial class Model
    {
        private const string InstallForguncyVersionVariable = "InstallForguncyVersion";

        public string InstallPath
        {
            get
            {
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:" + nameof(Model) + ".get_" + nameof(InstallPath));
                // If reading the variable for the log fails, only the exception message is logged
                // and the getter goes on to the default check.
                try
                {
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, "check:" + nameof(Model) + ".get_" + nameof(InstallPath) + ":" + this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable]);
                }
                catch (Exception ex)
                {
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, ex.Message);
                }

                if (!this.Engine.StringVariables.Contains(BurnBundleLayoutDirectoryVariable) || String.IsNullOrEmpty(this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable]))
                {
                    // The default is the Program Files folder joined with the view model's default
                    // folder name; storing it back makes later reads and the engine use the same
                    // value.
                    var path = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), GCBootstrapperApplication.ViewModel.DefaultInstallDir);
                    this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable] = path;
                }

                return this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable];
            }
            set { this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable] = value; }
        }

        /// <summary>
        /// Keeps the folder of an earlier installation, when one is found, as the install path.
        /// </summary>
        public void EnsureInstallPathByOldPath()
        {
            var oldPath = CommonUtilities.GetInstallPathByOldPath();
            // An empty result from the lookup fails Directory.Exists, so when no earlier
            // installation is found the current path is left unchanged.
            if (Directory.Exists(oldPath))
            {
                this.InstallPath = oldPath;
            }
        }

        public string InstallForguncyVersion
        {
            get
            {
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:" + nameof(Model) + ".get_" + nameof(InstallForguncyVersion));
                try
                {
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, "check:" + nameof(Model) + ".get_" + nameof(InstallForguncyVersion) + ":" + this.Engine.StringVariables[InstallForguncyVersionVariable]);
                }
                catch (Exception ex)
                {
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, ex.Message);
                }

                if (!this.Engine.StringVariables.Contains(InstallForguncyVersionVariable) || String.IsNullOrEmpty(this.Engine.StringVariables[InstallForguncyVersionVariable]))
                {
                    // Falls back to a fixed edition name and stores it, so every later read
                    // returns that name until the setter changes it.
                    this.Engine.StringVariables[InstallForguncyVersionVariable] = "Forguncy Pro";
                }

                return this.Engine.StringVariables[InstallForguncyVersionVariable];
            }
            set { this.Engine.StringVariables[InstallForguncyVersionVariable] = value; }
        }
    }
}
