// Stand-in for Burn, the native engine of a WiX 3 bundle, which is a host program that cannot run
// on this machine. It is not Burn: it keeps the bundle's variables in a dictionary and its log in a
// list, and runs Detect, Plan and Apply over the packages it is given, calling the application back
// on the caller's thread and honouring what the application answers (a Cancel stops the operation
// and rolls back what it did, a requested package state is what gets applied). Its host part
// creates the application as Burn does, through BootstrapperApplicationFactory, which reads the
// wix.bootstrapper/host section of the running program's config file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnStub
{
    /// <summary>
    /// A package of the bundle: whether it is on the machine, and the HRESULT that installing or
    /// removing it fails with (0 when it succeeds).
    /// </summary>
    public class StubPackage
    {
        public StubPackage(string id, bool installed = false, int failure = 0)
        {
            this.Id = id;
            this.Installed = installed;
            this.Failure = failure;
        }

        public string Id { get; private set; }

        public bool Installed { get; set; }

        public int Failure { get; set; }
    }

    /// <summary>
    /// Another bundle of the same family on the machine, as Detect reports it.
    /// </summary>
    public class StubRelatedBundle
    {
        public string Id { get; set; }

        public Version Version { get; set; }

        public RelatedOperation Operation { get; set; }
    }

    public class BurnEngine : MarshalByRefObject, IBootstrapperEngine
    {
        private const int E_NOTFOUND = unchecked((int)0x80070490);
        private const int E_MOREDATA = unchecked((int)0x800700EA);
        private const int E_CANCELLED = unchecked((int)0x800704C7);

        private readonly Dictionary<string, RequestState> requested = new Dictionary<string, RequestState>();
        private readonly ManualResetEvent quit = new ManualResetEvent(false);
        private LaunchAction plannedAction;

        public BurnEngine(params StubPackage[] packages)
        {
            this.Packages = packages.ToList();
            this.RelatedBundles = new List<StubRelatedBundle>();
            this.Variables = new Dictionary<string, object>();
            this.LogLines = new List<string>();
        }

        public List<StubPackage> Packages { get; private set; }

        public List<StubRelatedBundle> RelatedBundles { get; private set; }

        /// <summary>
        /// Whether this bundle is registered on the machine; Apply sets it.
        /// </summary>
        public bool BundleInstalled { get; set; }

        public Dictionary<string, object> Variables { get; private set; }

        public List<string> LogLines { get; private set; }

        /// <summary>
        /// The code the application quit with; null until it quits.
        /// </summary>
        public int? ExitCode { get; private set; }

        public IBootstrapperApplication Application { get; private set; }

        /// <summary>
        /// The host's part: creates the application that the program's config file names, for a
        /// command line that asks for the given action with full UI.
        /// </summary>
        public IBootstrapperApplication CreateApplication(LaunchAction action = LaunchAction.Install)
        {
            object command = new Command();
            typeof(Command).GetField("action", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, action);
            typeof(Command).GetField("display", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, Display.Full);
            var commandLine = (Command)command;
            this.Application = new BootstrapperApplicationFactory().Create(this, ref commandLine);
            return this.Application;
        }

        /// <summary>
        /// Starts the application as Burn does (OnStartup runs its Run), waits until it quits and
        /// returns its exit code.
        /// </summary>
        public int Run()
        {
            this.Application.OnStartup();
            this.quit.WaitOne();
            this.Application.OnShutdown();
            return this.ExitCode.Value;
        }

        public void Detect(IntPtr hwndParent)
        {
            var app = this.Application;
            bool cancelled = app.OnDetectBegin(this.BundleInstalled, this.Packages.Count) == Result.Cancel
                || this.RelatedBundles.Any(b => app.OnDetectRelatedBundle(b.Id, RelationType.Upgrade, string.Empty, true, Engine.VersionToLong(b.Version), b.Operation) == Result.Cancel);
            foreach (var package in this.Packages)
            {
                cancelled = cancelled || app.OnDetectPackageBegin(package.Id) == Result.Cancel;
                if (cancelled)
                {
                    break;
                }
                app.OnDetectPackageComplete(package.Id, 0, package.Installed ? PackageState.Present : PackageState.Absent);
            }
            app.OnDetectComplete(cancelled ? E_CANCELLED : 0);
        }

        public void Plan(LaunchAction action)
        {
            var app = this.Application;
            this.plannedAction = action;
            this.requested.Clear();
            bool cancelled = app.OnPlanBegin(this.Packages.Count) == Result.Cancel;
            foreach (var package in this.Packages)
            {
                var state = action == LaunchAction.Uninstall ? RequestState.Absent : RequestState.Present;
                cancelled = cancelled || app.OnPlanPackageBegin(package.Id, ref state) == Result.Cancel;
                if (cancelled)
                {
                    break;
                }
                this.requested[package.Id] = state;
                var execute = this.Changes(package) ? (package.Installed ? ActionState.Uninstall : ActionState.Install) : ActionState.None;
                app.OnPlanPackageComplete(package.Id, 0, package.Installed ? PackageState.Present : PackageState.Absent, state, execute, ActionState.None);
            }
            app.OnPlanComplete(cancelled ? E_CANCELLED : 0);
        }

        /// <summary>
        /// Installs or removes each planned package in turn (removal in reverse order). A failing
        /// package, or a Cancel answered to a callback, stops Apply and rolls back what it did.
        /// </summary>
        public void Apply(IntPtr hwndParent)
        {
            var app = this.Application;
            int status = 0;
            var order = this.plannedAction == LaunchAction.Uninstall ? Enumerable.Reverse(this.Packages) : this.Packages;
            var work = order.Where(this.Changes).ToList();
            var done = new List<StubPackage>();
            if (app.OnApplyBegin() == Result.Cancel)
            {
                app.OnApplyComplete(E_CANCELLED, ApplyRestart.None);
                return;
            }
            app.OnExecuteBegin(work.Count);
            foreach (var package in work)
            {
                if (app.OnExecutePackageBegin(package.Id, true) == Result.Cancel)
                {
                    status = E_CANCELLED;
                    break;
                }
                if (package.Failure != 0)
                {
                    app.OnError(ErrorType.WindowsInstaller, package.Id, package.Failure & 0xFFFF, "Package " + package.Id + " failed.", 0, 0, new string[0], 0);
                    app.OnExecutePackageComplete(package.Id, package.Failure, ApplyRestart.None, 0);
                    status = package.Failure;
                    break;
                }
                package.Installed = !package.Installed;
                done.Add(package);
                app.OnExecutePackageComplete(package.Id, 0, ApplyRestart.None, 0);
                int percentage = 100 * done.Count / work.Count;
                if (app.OnProgress(percentage, percentage) == Result.Cancel)
                {
                    status = E_CANCELLED;
                    break;
                }
            }
            if (status != 0)
            {
                done.ForEach(p => p.Installed = !p.Installed);
            }
            else
            {
                this.BundleInstalled = this.plannedAction != LaunchAction.Uninstall;
            }
            app.OnExecuteComplete(status);
            app.OnApplyComplete(status, ApplyRestart.None);
        }

        private bool Changes(StubPackage package)
        {
            RequestState state;
            return this.requested.TryGetValue(package.Id, out state) && package.Installed != (state == RequestState.Present);
        }

        public int GetVariableNumeric(string wzVariable, out long pllValue)
        {
            object value;
            pllValue = 0;
            if (!this.Variables.TryGetValue(wzVariable, out value))
            {
                return E_NOTFOUND;
            }
            pllValue = Convert.ToInt64(value);
            return 0;
        }

        /// <summary>
        /// Copies the value and its terminating NUL into the caller's buffer, or asks for a larger
        /// one through pcchValue.
        /// </summary>
        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            object value;
            if (!this.Variables.TryGetValue(wzVariable, out value))
            {
                return E_NOTFOUND;
            }
            string text = Convert.ToString(value);
            if (wzValue == IntPtr.Zero || pcchValue <= text.Length)
            {
                pcchValue = text.Length + 1;
                return E_MOREDATA;
            }
            char[] chars = (text + "\0").ToCharArray();
            Marshal.Copy(chars, 0, wzValue, chars.Length);
            pcchValue = text.Length;
            return 0;
        }

        public void SetVariableNumeric(string wzVariable, long llValue)
        {
            this.Variables[wzVariable] = llValue;
        }

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            this.Variables[wzVariable] = Marshal.PtrToStringUni(wzValue);
        }

        public void Log(LogLevel level, string wzMessage)
        {
            this.LogLines.Add(level + ": " + wzMessage);
        }

        public void Quit(int dwExitCode)
        {
            this.ExitCode = dwExitCode;
            this.quit.Set();
        }

        public void CloseSplashScreen()
        {
        }

        // The application does not call the members below.
        public void GetPackageCount(out int pcPackages) { throw new NotSupportedException(); }

        public int GetVariableVersion(string wzVariable, out long pqwValue) { throw new NotSupportedException(); }

        public void SetVariableVersion(string wzVariable, long qwValue) { throw new NotSupportedException(); }

        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut) { throw new NotSupportedException(); }

        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut) { throw new NotSupportedException(); }

        public void EvaluateCondition(string wzCondition, out bool pf) { throw new NotSupportedException(); }

        public int Elevate(IntPtr hwndParent) { throw new NotSupportedException(); }

        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) { throw new NotSupportedException(); }

        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) { throw new NotSupportedException(); }

        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) { throw new NotSupportedException(); }

        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) { throw new NotSupportedException(); }

        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath) { throw new NotSupportedException(); }

        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) { throw new NotSupportedException(); }
    }
}
