using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// Exposes Burn engine variables as typed properties. The getters store a default back into the
    /// engine when a variable is missing or empty.
    /// </summary>
    public class Model
    {
        private const string BurnBundleLayoutDirectoryVariable = "DefaultInstallDir";
        private const string AddToolboxAccepted = "DefaultAddToolbox";
        private const string InstallForguncyVersionVariable = "InstallForguncyVersion";
        private Version _Version;

        public Model(BootstrapperApplication bootstrapper)
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:" + nameof(Model) + ".ctor");
            this.Bootstrapper = bootstrapper;
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Leave:" + nameof(Model) + ".ctor");
        }

        public bool AddToolbox
        {
            get
            {
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:" + nameof(Model) + ".get_" + nameof(AddToolbox));
                try
                {
                    // The read here is only for logging. If it throws, only the message is logged
                    // and the lookup below still decides the value.
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, "check:" + nameof(Model) + ".get_" + nameof(AddToolbox) + ":" + Engine.NumericVariables[AddToolboxAccepted]);
                }
                catch (Exception ex)
                {
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, ex.Message);
                }
                // A missing variable means false. Any nonzero value means true.
                if (!this.Engine.NumericVariables.Contains(AddToolboxAccepted))
                {
                    return false;
                }
                return Engine.NumericVariables[AddToolboxAccepted] != 0;
            }
            // Stored as 1 or 0.
            set { this.Engine.NumericVariables[AddToolboxAccepted] = value ? 1 : 0; }
        }

        public BootstrapperApplication Bootstrapper
        {
            get;
            private set;
        }

        public Command Command
        {
            get { return this.Bootstrapper.Command; }
        }

        public Engine Engine
        {
            get { return this.Bootstrapper.Engine; }
        }

        public string InstallPath
        {
            get
            {
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:" + nameof(Model) + ".get_" + nameof(InstallPath));
                try
                {
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, "check:" + nameof(Model) + ".get_" + nameof(InstallPath) + ":" + this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable]);
                }
                catch (Exception ex)
                {
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, ex.Message);
                }

                // When missing or empty, defaults to Program Files combined with the view model's
                // DefaultInstallDir. It is written back so later reads and the engine share the
                // same value.
                if (!this.Engine.StringVariables.Contains(BurnBundleLayoutDirectoryVariable) || String.IsNullOrEmpty(this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable]))
                {
                    var path = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), GCBootstrapperApplication.ViewModel.DefaultInstallDir);
                    this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable] = path;
                }

                return this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable];
            }
            set { this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable] = value; }
        }

        public void EnsureInstallPathByOldPath()
        {
        }

        /// <summary>
        /// Exit code passed to Engine.Quit when the OS check fails.
        /// </summary>
        public int Result { get; set; }

        public Version Version
        {
            get
            {
                // Read once from the executing assembly's file version and cached. new Version
                // throws if that string is not in dotted numeric form.
                if (this._Version == null)
                {
                    Assembly asm = Assembly.GetExecutingAssembly();
                    FileVersionInfo verInfo = FileVersionInfo.GetVersionInfo(asm.Location);
                    this._Version = new Version(verInfo.FileVersion);
                }
                return this._Version;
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

                // Defaults to "Forguncy Pro" when unset or empty, and stores it back like
                // InstallPath does.
                if (!this.Engine.StringVariables.Contains(InstallForguncyVersionVariable) || String.IsNullOrEmpty(this.Engine.StringVariables[InstallForguncyVersionVariable]))
                {
                    this.Engine.StringVariables[InstallForguncyVersionVariable] = "Forguncy Pro";
                }

                return this.Engine.StringVariables[InstallForguncyVersionVariable];
            }
            set { this.Engine.StringVariables[InstallForguncyVersionVariable] = value; }
        }

        public HttpWebRequest CreateWebRequest(string uri)
        {
            var request = (HttpWebRequest)HttpWebRequest.Create(uri);
            request.UserAgent = "GCBootstrapperApplication" + this.Version.ToString();
            return request;
        }
    }
}
