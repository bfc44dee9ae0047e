using System;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using GrapeCity.Bootstrapper;

[assembly: BootstrapperApplication(typeof(GCBootstrapperApplication))]

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// The class that Burn creates and starts. Run checks the machine, detects the bundle and shows
    /// the wizard window; the engine quits with Model.Result once the window closes.
    /// </summary>
    public class GCBootstrapperApplication : BootstrapperApplication
    {
        /// <summary>
        /// The instance Burn created; AddLog writes through its engine.
        /// </summary>
        private static GCBootstrapperApplication _Current;

        public GCBootstrapperApplication()
        {
            _Current = this;
        }

        public static Model Model { get; private set; }

        public static ViewModel ViewModel { get; private set; }

        /// <summary>
        /// The dispatcher of the thread that runs the window.
        /// </summary>
        public static Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Writes to the engine's log. Safe before Model exists; nothing is written before Burn has
        /// handed the engine over.
        /// </summary>
        public static void AddLog(LogLevel level, string message)
        {
            if (_Current != null && _Current.Engine != null)
            {
                _Current.Engine.Log(level, message);
            }
        }

        protected override void Run()
        {
            AddLog(LogLevel.Verbose, "Enter:GCBootstrapperApplication.Run()");
            CommonUtilities.CheckOSNeed64Bit(this);
            if (!Util.SupportedEnvironment())
            {
                new WarningWindow(false, string.Empty, true).ShowDialog();
                this.Engine.Quit(0);
                return;
            }
            if (Util.IsAntivirusRunning() && new WarningWindow(true, Settings.CON_Message31).ShowDialog() != true)
            {
                this.Engine.Quit((int)ErrorEnum.UserCancelled);
                return;
            }

            // Registered before Detect starts, so a Detect that completes at once is not missed.
            // The window opens once the dispatcher runs.
            Window waitUI = new WaitUI();
            this.DetectComplete += (sender, e) => Dispatcher.BeginInvoke(new Action(() => this.ShowView(waitUI)));
            this.Start();
            waitUI.Show();
            Dispatcher.Run();

            AddLog(LogLevel.Verbose, "Check:GCBootstrapperApplication.Run():BeforeEngineQuit");
            this.Engine.Quit(Model.Result);
        }

        /// <summary>
        /// Creates the model and the view model on the calling thread, sets the variables that
        /// DependenciesListView reads and starts Detect.
        /// </summary>
        internal void Start()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            Model = new Model(this);
            ViewModel = new ViewModel(this);
            this.Engine.NumericVariables["NetCoreExist"] = Util.IsNetCoreInstalled();
            this.Engine.NumericVariables["VC2015_2022x64Installed"] = Util.IsVC15To22Installed("x64");
            this.Engine.Detect();
        }

        /// <summary>
        /// Replaces the wait window with the wizard once Detect has completed. A newer bundle on
        /// the machine ends the setup instead.
        /// </summary>
        private void ShowView(Window waitUI)
        {
            waitUI.Close();
            if (ViewModel.State == InstallStateEnum.DetectedNewer)
            {
                MessageBox.Show(Settings.Detect_Package_Message, Settings.PRODUCT_NAME, MessageBoxButton.OK, MessageBoxImage.Warning);
                Dispatcher.InvokeShutdown();
                return;
            }
            new View().Show();
        }
    }
}
