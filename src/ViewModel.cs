/*
 * Holds the wizard's state and drives the engine for the WPF pages. The constructor hooks the
 * engine's Detect, Plan and Apply callbacks: Detect fills State, Packages and the first page, and
 * the Install, Modify, Upgrade and Uninstall commands call Plan. PlanComplete starts Apply, and
 * ApplyComplete or ShowFailure picks the last page. Page moves go through ShowView, which
 * refreshes every bound property at once, so the Show* button flags and the texts without
 * notification are read again on each move. Model.Result is the code the engine quits with once
 * Close stops the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Npgsql;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// What the window and its pages bind to. It follows the engine's Detect, Plan and Apply, and
    /// raises ViewChange for every page the wizard moves to.
    /// </summary>
    public class ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The pages that Previous and Next walk, in the order of View's install side list.
        /// </summary>
        private static readonly ViewTypeEnum[] InstallPages =
        {
            ViewTypeEnum.DependenciesList, ViewTypeEnum.Install, ViewTypeEnum.ChooseComponent, ViewTypeEnum.Credential, ViewTypeEnum.UserRegistration
        };

        /// <summary>
        /// The action of the last Plan call. ActionText, ErrorMessage and ShowOpen read it, so Plan
        /// sets it before the engine reports anything.
        /// </summary>
        private LaunchAction _PlannedAction;
        /// <summary>
        /// Set by Cancel while Applying. ApplyProgress answers it to the engine as Cancel, and each
        /// Plan clears it so an old request cannot cancel a new run.
        /// </summary>
        private bool _CancelRequested;
        private int _Progress;
        private string _Message;
        private string _CredentialTip;

        public ViewModel(BootstrapperApplication bootstrapper)
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:ViewModel.ctor");
            // Must exist before Detect runs, because the DetectPackageComplete handler below adds
            // to it.
            this.Packages = new List<PackageItem>();
            // Prefills the registration fields with what Install saved earlier under the same
            // names (MailAddress, UserName, Phone).
            this.RegisterEmail = Util.GetInfoFromRegister(nameof(Util.ErrorContent.MailAddress));
            this.RegisterName = Util.GetInfoFromRegister(nameof(Util.ErrorContent.UserName));
            this.RegisterPhone = Util.GetInfoFromRegister(nameof(Util.ErrorContent.Phone));

            // DetectBegin comes before any related-bundle report, so a Downgrade seen in
            // DetectRelatedBundle overwrites this value and is kept.
            bootstrapper.DetectBegin += (sender, e) => this.State = e.Installed ? InstallStateEnum.DetectedPresent : InstallStateEnum.DetectedAbsent;
            bootstrapper.DetectRelatedBundle += this.DetectRelatedBundle;
            // Every detected package starts checked; PlanPackageBegin later turns unchecked ones
            // into Absent requests.
            bootstrapper.DetectPackageComplete += (sender, e) => this.Packages.Add(new PackageItem { Id = e.PackageId, IsChecked = true });
            bootstrapper.DetectComplete += this.DetectComplete;
            bootstrapper.PlanPackageBegin += this.PlanPackageBegin;
            bootstrapper.PlanComplete += this.PlanComplete;
            bootstrapper.ExecutePackageBegin += (sender, e) => this.Message = this.PackageMessage(e.PackageId);
            bootstrapper.Progress += this.ApplyProgress;
            bootstrapper.ApplyComplete += this.ApplyComplete;
        }

        public event ViewChangedEventHandler ViewChange;

        public event PropertyChangedEventHandler PropertyChanged;

        public Model Model
        {
            get { return GCBootstrapperApplication.Model; }
        }

        /// <summary>
        /// Set by DetectBegin, DetectRelatedBundle, PlanComplete, ApplyComplete and ShowFailure. It
        /// raises no notification itself, so bindings see it only through the full refresh in
        /// ShowView or DetectComplete.
        /// </summary>
        public InstallStateEnum State { get; set; }

        /// <summary>
        /// True when Detect found an older bundle that this setup upgrades.
        /// </summary>
        public bool UpgradeWyn { get; set; }

        /// <summary>
        /// True for a fresh install; set when Install is chosen.
        /// </summary>
        public bool InstallWyn { get; set; }

        /// <summary>
        /// All on an empty list is true, so with no detected packages this still counts as a full
        /// install for ApplyComplete.
        /// </summary>
        public bool AllComponentsInstall
        {
            get { return this.Packages.All(p => p.IsChecked); }
        }

        public string DefaultInstallDir
        {
            get { return Settings.DEFAULT_INSTALL_DIR; }
        }

        public bool PrintAgreementEnabled { get; set; }

        public bool SQLServerCheckPassed { get; set; }

        public bool IISCheckPassed { get; set; }

        public bool NetFrameworkCheckPassed { get; set; }

        public bool CustomSQLCheckPassed { get; set; }

        public bool RequirementCheckPassed { get; set; }

        public ViewTypeEnum CurrentView { get; private set; }

        /// <summary>
        /// The packages Detect reported, each checked for install until ChooseComponent clears it.
        /// </summary>
        public List<PackageItem> Packages { get; private set; }

        public bool AgreementAccepted { get; set; }

        public bool DesktopShortcut
        {
            // Stored in Model as the string "TRUE" or "FALSE"; reads as true only when the stored
            // string equals Settings.ISDRAGONFLY_DESKTOPSHORTCUT.
            get { return this.Model.IsDragonflyDesktopShortcut == Settings.ISDRAGONFLY_DESKTOPSHORTCUT; }
            set { this.Model.IsDragonflyDesktopShortcut = value ? "TRUE" : "FALSE"; }
        }

        public bool StartMenuShortcut
        {
            // Same scheme as DesktopShortcut, compared with
            // Settings.ISDRAGONFLY_STARTMENUSHORTCUT.
            get { return this.Model.IsDragonflyStartMenuShortcut == Settings.ISDRAGONFLY_STARTMENUSHORTCUT; }
            set { this.Model.IsDragonflyStartMenuShortcut = value ? "TRUE" : "FALSE"; }
        }

        /// <summary>
        /// When false, AcceptCredential ignores the two password fields and leaves
        /// Model.WynDBPassword as it is.
        /// </summary>
        public bool CustomPassword { get; set; }

        public string NewPassword { get; set; }

        public string ConfirmNewPassword { get; set; }

        /// <summary>
        /// Notified, unlike most fields here, because AcceptCredential changes it while the
        /// Credential page stays shown.
        /// </summary>
        public string CredentialTip
        {
            get { return this._CredentialTip; }
            set { this._CredentialTip = value; this.OnPropertyChanged(nameof(CredentialTip)); }
        }

        public string RegisterEmail { get; set; }

        public string RegisterName { get; set; }

        public string RegisterPhone { get; set; }

        public bool RemoveUserData
        {
            // The comparison is ordinal and case-sensitive, so only the exact lowercase "true"
            // reads as checked.
            get { return this.Model.RemoveWynDBData == "true"; }
            set { this.Model.RemoveWynDBData = value ? "true" : "false"; }
        }

        /// <summary>
        /// ApplyComplete fills it from Model.WynDBPassword before DatabaseOptions shows;
        /// TestDatabaseConnection logs in with it, and Commit writes it back.
        /// </summary>
        public string DatabasePassword { get; set; }

        public int Progress
        {
            get { return this._Progress; }
            // Notified on every engine progress callback so the bar moves during Apply; Plan
            // resets it to 0.
            set { this._Progress = value; this.OnPropertyChanged(nameof(Progress)); }
        }

        public string Message
        {
            get { return this._Message; }
            set { this._Message = value; this.OnPropertyChanged(nameof(Message)); }
        }

        /// <summary>
        /// No change notification: ApplyComplete sets it before ShowView, whose refresh makes the
        /// page read it. AbortTitle and AbortMessage follow the same rule in ShowFailure.
        /// </summary>
        public string FinishMessage { get; private set; }

        public string AbortTitle { get; private set; }

        public string AbortMessage { get; private set; }

        #region Buttons

        private int InstallPageIndex
        {
            // Position of CurrentView in InstallPages, from 0 (DependenciesList) to 4
            // (UserRegistration). It is -1 on any other page and while State is DetectedPresent;
            // for example, ChooseComponent gives 2 on a fresh install but -1 when reached from
            // maintenance.
            get { return this.State == InstallStateEnum.DetectedPresent ? -1 : Array.IndexOf(InstallPages, this.CurrentView); }
        }

        /// <summary>
        /// Also true on the first page, where Previous does nothing because it needs an index above
        /// 0.
        /// </summary>
        public bool ShowPrevious { get { return this.InstallPageIndex >= 0; } }

        /// <summary>
        /// Indexes 0 to 3 only; the last page shows Install instead.
        /// </summary>
        public bool ShowNext { get { return this.InstallPageIndex >= 0 && this.InstallPageIndex < InstallPages.Length - 1; } }

        public bool ShowInstall { get { return this.InstallPageIndex == InstallPages.Length - 1; } }

        /// <summary>
        /// ChooseComponent in maintenance, where the install walk is hidden because
        /// InstallPageIndex is -1.
        /// </summary>
        public bool ShowModify { get { return this.CurrentView == ViewTypeEnum.ChooseComponent && this.State == InstallStateEnum.DetectedPresent; } }

        public bool ShowUpgrade { get { return this.CurrentView == ViewTypeEnum.Upgrade; } }

        public bool ShowUninstall { get { return this.CurrentView == ViewTypeEnum.Maintenance; } }

        /// <summary>
        /// On DatabaseOptions, Commit saves the password; on Abort, it sends the error report.
        /// </summary>
        public bool ShowCommit { get { return this.CurrentView == ViewTypeEnum.DatabaseOptions || this.CurrentView == ViewTypeEnum.Abort; } }

        /// <summary>
        /// Stays shown during Progress; once State is Applying, Cancel only flags the request.
        /// </summary>
        public bool ShowCancel { get { return this.InstallPageIndex >= 0 || this.ShowModify || this.ShowUpgrade || this.CurrentView == ViewTypeEnum.Progress; } }

        public bool ShowOpen { get { return this.CurrentView == ViewTypeEnum.Finish && this._PlannedAction != LaunchAction.Uninstall; } }

        public bool ShowClose { get { return this.ShowUninstall || this.CurrentView == ViewTypeEnum.Finish || this.CurrentView == ViewTypeEnum.Abort || this.CurrentView == ViewTypeEnum.Canceled; } }

        /// <summary>
        /// Each get builds a new CommandBase, so the refresh in ShowView hands bindings fresh
        /// instances.
        /// </summary>
        public ICommand PreviousCommand { get { return new CommandBase(p => this.Previous()); } }

        /// <summary>
        /// The second delegate is false only on the Install page while AgreementAccepted is false.
        /// </summary>
        public ICommand NextCommand { get { return new CommandBase(p => this.Next(), p => this.CurrentView != ViewTypeEnum.Install || this.AgreementAccepted); } }

        public ICommand InstallCommand { get { return new CommandBase(p => this.Install()); } }

        public ICommand ModifyCommand { get { return new CommandBase(p => this.Plan(LaunchAction.Modify)); } }

        /// <summary>
        /// Upgrade plans Install without setting InstallWyn, so an upgrade ends on Finish, not
        /// DatabaseOptions.
        /// </summary>
        public ICommand UpgradeCommand { get { return new CommandBase(p => this.Plan(LaunchAction.Install)); } }

        public ICommand UninstallCommand { get { return new CommandBase(p => this.Plan(LaunchAction.Uninstall)); } }

        /// <summary>
        /// Only moves to ChooseComponent; nothing is planned until Modify is pressed there.
        /// </summary>
        public ICommand ModifyProgramCommand { get { return new CommandBase(p => this.ShowView(ViewTypeEnum.ChooseComponent)); } }

        public ICommand CommitCommand { get { return new CommandBase(p => this.Commit()); } }

        public ICommand CancelCommand
        {
            get
            {
                return new CommandBase(p =>
                {
                    // Nothing happens unless the user answers Yes.
                    if (ConfirmCancel())
                    {
                        this.Cancel();
                    }
                });
            }
        }

        public ICommand CloseCommand { get { return new CommandBase(p => this.Close()); } }

        public ICommand OpenCommand { get { return new CommandBase(p => Process.Start(Settings.PORTALURL)); } }

        public ICommand StartCommand
        {
            get
            {
                return new CommandBase(p =>
                {
                    // null means sc exited with 0; only then is the portal opened, otherwise the
                    // failure text is shown.
                    string failure = this.StartService();
                    if (failure == null)
                    {
                        Process.Start(Settings.PORTALURL);
                    }
                    else
                    {
                        ShowMessage(failure, Information.StartFailed_Title);
                    }
                });
            }
        }

        public ICommand OpenConfigCommand { get { return new CommandBase(p => Process.Start(this.Model.InstallPath)); } }

        /// <summary>
        /// The result text, whether success or failure, is shown in a message box.
        /// </summary>
        public ICommand TestCommand { get { return new CommandBase(p => ShowMessage(this.TestDatabaseConnection(), Resources.Resources.text_Test_DialogTitle)); } }

        #endregion

        internal void ShowView(ViewTypeEnum view)
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:ViewModel.ShowView():" + view);
            this.CurrentView = view;
            // An empty name tells WPF bindings that every property changed, so all Show* flags and
            // texts are read again for the new page before ViewChange is raised.
            this.OnPropertyChanged(string.Empty);
            if (this.ViewChange != null)
            {
                this.ViewChange(this, new ViewChangeEventArgs(view));
            }
        }

        internal void Previous()
        {
            int index = this.InstallPageIndex;
            // Going back needs an index above 0; on the first page or outside the install walk
            // nothing happens.
            if (index > 0)
            {
                this.ShowView(InstallPages[index - 1]);
            }
        }

        internal void Next()
        {
            int index = this.InstallPageIndex;
            // Only pages 0 to 3 move on; the last one uses Install instead.
            if (index < 0 || index >= InstallPages.Length - 1)
            {
                return;
            }
            // Leaving Credential (index 3) for UserRegistration (4) needs AcceptCredential; on
            // failure the page stays and CredentialTip is shown.
            if (this.CurrentView == ViewTypeEnum.Credential && !this.AcceptCredential())
            {
                return;
            }
            this.ShowView(InstallPages[index + 1]);
        }

        /// <summary>
        /// A custom password must be given twice alike; it then becomes the database password.
        /// </summary>
        private bool AcceptCredential()
        {
            if (this.CustomPassword)
            {
                // An empty password is rejected even when both fields match, and it gets the same
                // mismatch tip.
                if (string.IsNullOrEmpty(this.NewPassword) || this.NewPassword != this.ConfirmNewPassword)
                {
                    this.CredentialTip = Resources.Resources.tip_IISSetting_NotMatchedPassword;
                    return false;
                }
                // Copied into the model only once valid, so a rejected attempt leaves the earlier
                // password in place.
                this.Model.WynDBPassword = this.NewPassword;
            }
            // Cleared on success so an earlier tip does not stay visible.
            this.CredentialTip = string.Empty;
            return true;
        }

        internal void Install()
        {
            // Saved before planning so that CreateErrorContent, which reads the register, reports
            // the same contact details.
            Util.SaveInfoToRegister(nameof(Util.ErrorContent.MailAddress), this.RegisterEmail);
            Util.SaveInfoToRegister(nameof(Util.ErrorContent.UserName), this.RegisterName);
            Util.SaveInfoToRegister(nameof(Util.ErrorContent.Phone), this.RegisterPhone);
            // ApplyComplete offers DatabaseOptions only when this is set and every package stayed
            // checked.
            this.InstallWyn = true;
            this.Plan(LaunchAction.Install);
        }

        internal void Plan(LaunchAction action)
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:ViewModel.Plan():" + action);
            this._PlannedAction = action;
            // Clears a cancel left from an earlier run.
            this._CancelRequested = false;
            this.Progress = 0;
            this.Message = this.ActionText(Settings.CON_Message5, Settings.CON_Message6, Settings.CON_Message7);
            // Progress is shown before the engine call. An engine that calls back on the same
            // thread, such as BurnEngine, runs Plan, Apply and their completion handlers before
            // Plan returns, and Progress shown afterwards would replace Finish, Abort or
            // DatabaseOptions.
            this.ShowView(ViewTypeEnum.Progress);
            this.Model.Engine.Plan(action);
        }

        /// <summary>
        /// Before Apply the setup ends with the cancel code; during Apply the engine's next progress
        /// callback is answered Cancel.
        /// </summary>
        internal void Cancel()
        {
            // Applying is set only in PlanComplete, so a cancel on a wizard page or while planning
            // ends the setup at once. During Apply, the engine's resulting failure comes back
            // through ApplyComplete to ShowFailure.
            if (this.State == InstallStateEnum.Applying)
            {
                this._CancelRequested = true;
                return;
            }
            // Set before Close, since Run passes Model.Result to Engine.Quit once the dispatcher
            // stops.
            this.Model.Result = (int)ErrorEnum.UserCancelled;
            this.Close();
        }

        /// <summary>
        /// Ends the window's dispatcher loop, which closes the window; Run then quits the engine.
        /// </summary>
        internal void Close()
        {
            GCBootstrapperApplication.Dispatcher.InvokeShutdown();
        }

        internal void Commit()
        {
            // Commit is shown only on DatabaseOptions and Abort, so the else branch is the Abort
            // page.
            if (this.CurrentView == ViewTypeEnum.DatabaseOptions)
            {
                // TestCommand only checks the password; this is where it becomes the model's
                // database password.
                this.Model.WynDBPassword = this.DatabasePassword;
                this.ShowView(ViewTypeEnum.Finish);
            }
            else
            {
                // The page stays on Abort; the report carries the code ShowFailure stored in
                // Model.ErrorCode.
                Util.SendError(this.CreateErrorContent());
            }
        }

        internal Util.ErrorContent CreateErrorContent()
        {
            // Contact fields are read back from the register, where Install saved them, not from
            // the page. X8 prints a negative HRESULT as its unsigned bits, so 0x80070643 appears
            // as 0x80070643.
            return new Util.ErrorContent
            {
                MailAddress = Util.GetInfoFromRegister(nameof(Util.ErrorContent.MailAddress)),
                UserName = Util.GetInfoFromRegister(nameof(Util.ErrorContent.UserName)),
                Phone = Util.GetInfoFromRegister(nameof(Util.ErrorContent.Phone)),
                ErrorCode = "0x" + this.Model.ErrorCode.ToString("X8"),
                HostName = Environment.MachineName,
                OSVersion = Environment.OSVersion.ToString(),
                ProductVersion = this.Model.Version.ToString(),
            };
        }

        /// <summary>
        /// Logs in to the database server on this machine with the page's password and returns the
        /// text that reports the result.
        /// </summary>
        internal string TestDatabaseConnection()
        {
            // Any failure, including a WynDBPort that int.Parse rejects, lands in the catch and is
            // reported as a failed login.
            try
            {
                // Host is fixed to localhost; the port and user name come from the model, and only
                // the password comes from the page.
                var builder = new NpgsqlConnectionStringBuilder
                {
                    Host = "localhost",
                    Port = int.Parse(this.Model.WynDBPort),
                    Username = this.Model.WynDBUserName,
                    Password = this.DatabasePassword,
                };
                // Opened only to prove the login, then disposed at once.
                using (var connection = new NpgsqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                }
                return Resources.Resources.text_Test_LoginSuccessfullyMessage;
            }
            catch (Exception ex)
            {
                // The exception text goes only to the engine log; the user sees a fixed message.
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Test database connection failed: " + ex.Message);
                return Resources.Resources.text_Test_LoginEnginFailedMessage;
            }
        }

        /// <summary>
        /// Starts the service; returns null when it started, else the text that reports the failure.
        /// </summary>
        internal string StartService()
        {
            // Runs the Windows sc tool. Its exit code alone decides success, and its message goes
            // only to the log.
            var result = Util.StartProcessEx("sc", "start WynService", false);
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "StartService result: " + result.ExitCode + " " + result.Message);
            // Any non-zero exit gives the same fixed failure text.
            return result.ExitCode == 0 ? null : Information.StartFailed_402;
        }

        /// <summary>
        /// The Settings.CON_Message_Error_* text whose name carries the code: the whole code first,
        /// then the low word of a 0x8007xxxx code, each with "_Uninstall" first when uninstalling.
        /// </summary>
        internal string ErrorMessage(int code)
        {
            // Candidates are tried in order, starting with the whole code in unpadded hex, for
            // example 5, 13EC or 80070643.
            var names = new List<string> { code.ToString("X") };
            // The cast to uint makes the shift fill with zeros; a signed shift of a negative
            // HRESULT would give 0xFFFF8007 and never match. For 0x80070643 this adds 643 as a
            // second candidate.
            if (((uint)code >> 16) == 0x8007)
            {
                names.Add((code & 0xFFFF).ToString("X"));
            }
            foreach (var name in names)
            {
                // Trace: uninstalling with 0x80070643 tries 80070643_Uninstall, 80070643 and
                // 643_Uninstall, and stops at CON_Message_Error_643_Uninstall; installing with the
                // same code ends at CON_Message_Error_643.
                string text = (this._PlannedAction == LaunchAction.Uninstall ? SettingsText("CON_Message_Error_" + name + "_Uninstall") : null)
                    ?? SettingsText("CON_Message_Error_" + name);
                if (text != null)
                {
                    return text;
                }
            }
            // Codes without a listed text get a generic message with the code padded to 8 hex
            // digits, for example 0x00000002.
            return Settings.CON_Message_Error_Unknown + "0x" + code.ToString("X8");
        }

        internal string PackageMessage(string packageId)
        {
            // Lookups are ordinal and case-sensitive: package vc gets Execute_Package_vc, while
            // Server has no listed text and gets the action text.
            return SettingsText("Execute_Package_" + packageId) ?? this.ActionText(Settings.CON_Message5, Settings.CON_Message6, Settings.CON_Message7);
        }

        /// <summary>
        /// The Settings texts that are looked up by name. They are listed, not reflected on:
        /// reflecting on Settings loads its colour fields, which need WPF.
        /// </summary>
        private static readonly Dictionary<string, string> SettingsTexts = new Dictionary<string, string>
        {
            { nameof(Settings.CON_Message_Error_5), Settings.CON_Message_Error_5 },
            { nameof(Settings.CON_Message_Error_643), Settings.CON_Message_Error_643 },
            { nameof(Settings.CON_Message_Error_643_Uninstall), Settings.CON_Message_Error_643_Uninstall },
            { nameof(Settings.CON_Message_Error_13EC), Settings.CON_Message_Error_13EC },
            { nameof(Settings.CON_Message_Error_17), Settings.CON_Message_Error_17 },
            { nameof(Settings.CON_Message_Error_80240017), Settings.CON_Message_Error_80240017 },
            { nameof(Settings.CON_Message_Error_80072EFD), Settings.CON_Message_Error_80072EFD },
            { nameof(Settings.CON_Message_Error_80070666), Settings.CON_Message_Error_80070666 },
            { nameof(Settings.CON_Message_Error_80072EE7), Settings.CON_Message_Error_80072EE7 },
            { nameof(Settings.Execute_Package_Netfx), Settings.Execute_Package_Netfx },
            { nameof(Settings.Execute_Package_Netcore64), Settings.Execute_Package_Netcore64 },
            { nameof(Settings.Execute_Package_KB2999226), Settings.Execute_Package_KB2999226 },
            { nameof(Settings.Execute_Package_KB2533623), Settings.Execute_Package_KB2533623 },
            { nameof(Settings.Execute_Package_vc), Settings.Execute_Package_vc },
        };

        /// <summary>
        /// Keys come from nameof, so they equal the exact names the callers build. The collection
        /// initializer calls Add, so a repeated name throws when ViewModel's type initializes.
        /// </summary>
        private static string SettingsText(string name)
        {
            string text;
            // Returns null for an unlisted name so callers can chain alternatives with ??.
            return SettingsTexts.TryGetValue(name, out text) ? text : null;
        }

        /// <summary>
        /// Picks the text for the planned action: install (also upgrade), modify or uninstall.
        /// </summary>
        private string ActionText(string install, string modify, string uninstall)
        {
            switch (this._PlannedAction)
            {
                case LaunchAction.Modify:
                    return modify;
                case LaunchAction.Uninstall:
                    return uninstall;
                default:
                    return install;
            }
        }

        private void DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            // Every related bundle is logged, but only MajorUpgrade and Downgrade change anything.
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Check:ViewModel.DetectRelatedBundle():" + e.ProductCode + " " + e.Operation);
            if (e.Operation == RelatedOperation.MajorUpgrade)
            {
                // Makes DetectComplete open Upgrade instead of DependenciesList.
                this.UpgradeWyn = true;
                this.Model.EnsureInstallPathByOldPath();
            }
            else if (e.Operation == RelatedOperation.Downgrade)
            {
                // GCBootstrapperApplication.ShowView checks this value, shows a warning and ends
                // the setup instead of opening the wizard.
                this.State = InstallStateEnum.DetectedNewer;
            }
        }

        /// <summary>
        /// Takes the page that View opens on, by the same rule as its constructor.
        /// </summary>
        private void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // GCBootstrapperApplication's own DetectComplete handler only queues the window on the
            // dispatcher, so this handler has set CurrentView before the window is created.
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Check:ViewModel.DetectComplete():" + e.Status);
            // Trace: an installed bundle gives Maintenance; an absent bundle with a major upgrade
            // gives Upgrade; otherwise it is DependenciesList, the first install page.
            this.CurrentView = this.State == InstallStateEnum.DetectedPresent ? ViewTypeEnum.Maintenance
                : this.UpgradeWyn ? ViewTypeEnum.Upgrade : ViewTypeEnum.DependenciesList;
            // Refreshes every binding as ShowView does, but without raising ViewChange.
            this.OnPropertyChanged(string.Empty);
        }

        private void PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            // A package that Detect did not report, or one still checked, keeps the state the
            // engine proposed.
            var package = this.Packages.FirstOrDefault(p => p.Id == e.PackageId);
            if (package != null && !package.IsChecked)
            {
                // An unchecked package is requested Absent whatever the action, so it is skipped
                // on install and removed if already present.
                e.State = RequestState.Absent;
            }
        }

        private void PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Check:ViewModel.PlanComplete():" + e.Status);
            // A negative HRESULT is a failure, including a Cancel answered during planning.
            if (e.Status < 0)
            {
                this.ShowFailure(e.Status);
                return;
            }
            // Set before Apply starts, so that Cancel switches from closing the setup to flagging
            // the request.
            this.State = InstallStateEnum.Applying;
            // IntPtr.Zero gives the engine no parent window handle.
            this.Model.Engine.Apply(IntPtr.Zero);
        }

        private void ApplyProgress(object sender, ProgressEventArgs e)
        {
            // BurnEngine sends 100 * done / total, so 2 of 3 packages gives 66.
            this.Progress = e.OverallPercentage;
            if (this._CancelRequested)
            {
                // The engine then stops and reports a failing status to ApplyComplete, which
                // passes it to ShowFailure.
                e.Result = Result.Cancel;
            }
        }

        private void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Check:ViewModel.ApplyComplete():" + e.Status);
            if (e.Status < 0)
            {
                this.ShowFailure(e.Status);
                return;
            }
            this.State = InstallStateEnum.Applied;
            // Run hands this 0 to Engine.Quit when the window closes.
            this.Model.Result = 0;
            this.FinishMessage = this.ActionText(Settings.CON_Message9, Settings.CON_Message10, Settings.CON_Message11);
            // Only a fresh install that kept every package goes to DatabaseOptions; upgrades,
            // modifies, uninstalls and partial installs end on Finish.
            if (this.InstallWyn && this.AllComponentsInstall)
            {
                // The page starts with the password the model already holds.
                this.DatabasePassword = this.Model.WynDBPassword;
                this.ShowView(ViewTypeEnum.DatabaseOptions);
            }
            else
            {
                this.ShowView(ViewTypeEnum.Finish);
            }
        }

        /// <summary>
        /// A user cancel shows Canceled; any other failure shows Abort with the text for its code.
        /// </summary>
        private void ShowFailure(int status)
        {
            this.State = InstallStateEnum.Failed;
            // Only the low word is compared, so both the bare code and an HRESULT carrying it in
            // its low 16 bits count as a user cancel.
            if ((status & 0xFFFF) == (int)ErrorEnum.UserCancelled)
            {
                // A cancel quits with the plain code, not the HRESULT.
                this.Model.Result = (int)ErrorEnum.UserCancelled;
                this.ShowView(ViewTypeEnum.Canceled);
                return;
            }
            // Other failures quit with the full HRESULT, and ErrorCode keeps it for the report
            // that CreateErrorContent builds.
            this.Model.Result = status;
            this.Model.ErrorCode = status;
            // Set before ShowView so its refresh shows them, since they raise no notification.
            this.AbortTitle = this.ActionText(Settings.CON_Message14, Settings.CON_Message15, Settings.CON_Message16);
            this.AbortMessage = this.ErrorMessage(status);
            this.ShowView(ViewTypeEnum.Abort);
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                // An empty name, as ShowView and DetectComplete pass, means that all properties
                // changed.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static bool ConfirmCancel()
        {
            // Only Yes counts as confirmation.
            return MessageBox.Show(Settings.CON_SureCancel, Settings.PRODUCT_NAME, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        private static void ShowMessage(string text, string caption)
        {
            MessageBox.Show(text, caption);
        }
    }

    /// <summary>
    /// A package that Detect reported, with the choice to install it.
    /// </summary>
    public class PackageItem
    {
        public string Id { get; set; }

        /// <summary>
        /// Read by PlanPackageBegin and AllComponentsInstall; it raises no change notification.
        /// </summary>
        public bool IsChecked { get; set; }
    }
}
