/*
 * Walks the wizard through whole runs: a fresh install by Next, Previous on the first page, a
 * failing package, error text lookup, cancel during and before apply, uninstall from maintenance,
 * and modify. Each test records pages through Host.Pages or reads CurrentView. It then checks the
 * final state on both the view model and the engine's StubPackage list, so a change to page order
 * or to the apply flow shows up here.
 */
using System.Collections.Generic;
using System.Linq;
using BurnStub;
using Xunit;

namespace GrapeCity.Bootstrapper.Tests
{
    public class WizardTests
    {
        [Fact]
        public void AFreshInstallWalkedByNextEndsOnFinishWithEveryPackageInstalled()
        {
            var engine = Host.Engine(new StubPackage("Netcore64"), new StubPackage("Server"));
            Host.Start(engine);
            var viewModel = GCBootstrapperApplication.ViewModel;
            var pages = Host.Pages(viewModel);
            var messages = new List<string>();
            // Message changes are collected in order to check the status text shown while packages
            // run.
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(ViewModel.Message))
                {
                    messages.Add(viewModel.Message);
                }
            };

            // The first Next from DependenciesList reaches Install with the agreement still
            // unaccepted. On Install, NextCommand cannot run until AgreementAccepted is true.
            viewModel.NextCommand.Execute(null);
            Assert.False(viewModel.NextCommand.CanExecute(null));
            viewModel.AgreementAccepted = true;
            Assert.True(viewModel.NextCommand.CanExecute(null));
            // After acceptance, three Next calls go through ChooseComponent and Credential to
            // UserRegistration, where Install replaces Next.
            viewModel.NextCommand.Execute(null);
            viewModel.NextCommand.Execute(null);
            viewModel.NextCommand.Execute(null);
            Assert.True(viewModel.ShowInstall);
            Assert.False(viewModel.ShowNext);
            // With every package checked, the install passes through Progress and stops on
            // DatabaseOptions, where Commit becomes available.
            viewModel.InstallCommand.Execute(null);
            Assert.True(viewModel.ShowCommit);
            viewModel.CommitCommand.Execute(null);

            Assert.Equal(new[]
            {
                ViewTypeEnum.Install, ViewTypeEnum.ChooseComponent, ViewTypeEnum.Credential, ViewTypeEnum.UserRegistration,
                ViewTypeEnum.Progress, ViewTypeEnum.DatabaseOptions, ViewTypeEnum.Finish,
            }, pages.ToArray());
            Assert.All(engine.Packages, p => Assert.True(p.Installed));
            Assert.True(engine.BundleInstalled);
            // The expected sequence is CON_Message5, then the Netcore64 package's own message
            // while it runs, then CON_Message5 again.
            Assert.Equal(new[] { Settings.CON_Message5, Settings.Execute_Package_Netcore64, Settings.CON_Message5 }, messages.ToArray());
            Assert.Equal(Settings.CON_Message9, viewModel.FinishMessage);
            // A successful run leaves Result at 0.
            Assert.Equal(0, GCBootstrapperApplication.Model.Result);
        }

        [Fact]
        public void PreviousFromTheFirstPageStaysPut()
        {
            Host.Start(Host.Engine(new StubPackage("Server")));
            var viewModel = GCBootstrapperApplication.ViewModel;
            var pages = Host.Pages(viewModel);

            // On the first page Previous raises no ViewChange, and the page stays
            // DependenciesList.
            viewModel.PreviousCommand.Execute(null);

            Assert.Empty(pages);
            Assert.Equal(ViewTypeEnum.DependenciesList, viewModel.CurrentView);
        }

        [Fact]
        public void AFailingPackageEndsOnAbortWithTheMessageForItsCode()
        {
            // The failure sits on the second package, vc, so Server, listed before it, is checked
            // to end not installed.
            var engine = Host.Engine(new StubPackage("Server"), new StubPackage("vc", failure: unchecked((int)0x80070643)));
            Host.Start(engine);
            var viewModel = GCBootstrapperApplication.ViewModel;

            viewModel.InstallCommand.Execute(null);

            Assert.Equal(ViewTypeEnum.Abort, viewModel.CurrentView);
            Assert.Equal(Settings.CON_Message14, viewModel.AbortTitle);
            // The abort text for this code is picked by its low word, 0x0643, which has its own
            // message.
            Assert.Equal(Settings.CON_Message_Error_643, viewModel.AbortMessage);
            Assert.Equal(unchecked((int)0x80070643), GCBootstrapperApplication.Model.ErrorCode);
            Assert.False(engine.Packages[0].Installed);
        }

        [Fact]
        public void TheErrorTextIsChosenByTheWholeCodeThenItsLowWord()
        {
            Host.Start(Host.Engine(new StubPackage("Server")));
            var viewModel = GCBootstrapperApplication.ViewModel;

            // Two codes, 0x80070666 and 0x80072EFD, have texts for the whole value. 0x800713EC
            // matches by its low word: 0x800713EC & 0xFFFF = 0x13EC.
            Assert.Equal(Settings.CON_Message_Error_80070666, viewModel.ErrorMessage(unchecked((int)0x80070666)));
            Assert.Equal(Settings.CON_Message_Error_13EC, viewModel.ErrorMessage(unchecked((int)0x800713EC)));
            Assert.Equal(Settings.CON_Message_Error_80072EFD, viewModel.ErrorMessage(unchecked((int)0x80072EFD)));
            // Codes with neither match get the unknown text followed by the code as 0x and eight
            // hex digits.
            Assert.Equal(Settings.CON_Message_Error_Unknown + "0x80070663", viewModel.ErrorMessage(unchecked((int)0x80070663)));
            Assert.Equal(Settings.CON_Message_Error_Unknown + "0x80240018", viewModel.ErrorMessage(unchecked((int)0x80240018)));
        }

        [Fact]
        public void CancelDuringApplyEndsOnCanceledAndRollsBack()
        {
            var engine = Host.Engine(new StubPackage("Server"), new StubPackage("Portal"));
            Host.Start(engine);
            var viewModel = GCBootstrapperApplication.ViewModel;
            ((GCBootstrapperApplication)engine.Application).ExecutePackageBegin += (sender, e) => viewModel.Cancel();

            viewModel.InstallCommand.Execute(null);

            Assert.Equal(ViewTypeEnum.Canceled, viewModel.CurrentView);
            Assert.Equal((int)ErrorEnum.UserCancelled, GCBootstrapperApplication.Model.Result);
            // Cancelling mid-apply rolls back, leaving neither package installed, and sets Result
            // to UserCancelled.
            Assert.All(engine.Packages, p => Assert.False(p.Installed));
        }

        [Fact]
        public void CancelBeforeApplyClosesWithTheCancelCode()
        {
            var engine = Host.Engine(new StubPackage("Server"));
            Host.Start(engine);

            // With no apply running, Cancel sets the result and starts the dispatcher's shutdown
            // directly, so no package is touched.
            GCBootstrapperApplication.ViewModel.Cancel();

            Assert.Equal((int)ErrorEnum.UserCancelled, GCBootstrapperApplication.Model.Result);
            Assert.True(GCBootstrapperApplication.Dispatcher.HasShutdownStarted);
            Assert.False(engine.Packages[0].Installed);
        }

        [Fact]
        public void UninstallFromMaintenanceRemovesThePackagesAndPassesTheRemoveDataChoice()
        {
            var engine = Host.Engine(new StubPackage("Server", installed: true), new StubPackage("Portal", installed: true));
            engine.BundleInstalled = true;
            var application = Host.Start(engine);
            var viewModel = GCBootstrapperApplication.ViewModel;
            string removeData = null;
            // Capturing RemoveWynDBData in PlanBegin shows that the RemoveUserData choice is
            // written to the engine, as the string "true", before planning starts.
            application.PlanBegin += (sender, e) => removeData = application.Engine.StringVariables["RemoveWynDBData"];

            Assert.True(viewModel.ShowUninstall);
            viewModel.RemoveUserData = true;
            viewModel.UninstallCommand.Execute(null);

            Assert.Equal("true", removeData);
            Assert.Equal(ViewTypeEnum.Finish, viewModel.CurrentView);
            Assert.Equal(Settings.CON_Message11, viewModel.FinishMessage);
            // After uninstall, Finish shows CON_Message11 with ShowOpen false, and the engine no
            // longer reports the bundle installed.
            Assert.False(viewModel.ShowOpen);
            Assert.All(engine.Packages, p => Assert.False(p.Installed));
            Assert.False(engine.BundleInstalled);
        }

        [Fact]
        public void ModifyProgramOpensChooseComponentAndModifyRemovesAnUncheckedPackage()
        {
            var engine = Host.Engine(new StubPackage("Server", installed: true), new StubPackage("Portal", installed: true));
            engine.BundleInstalled = true;
            Host.Start(engine);
            var viewModel = GCBootstrapperApplication.ViewModel;

            // ModifyProgram opens ChooseComponent in modify mode, where Modify replaces Next.
            viewModel.ModifyProgramCommand.Execute(null);
            Assert.Equal(ViewTypeEnum.ChooseComponent, viewModel.CurrentView);
            Assert.True(viewModel.ShowModify);
            Assert.False(viewModel.ShowNext);
            viewModel.Packages.Single(p => p.Id == "Portal").IsChecked = false;
            // Modify plans the unchecked Portal for removal and keeps Server, ending on Finish
            // with CON_Message10.
            viewModel.ModifyCommand.Execute(null);

            Assert.Equal(ViewTypeEnum.Finish, viewModel.CurrentView);
            Assert.Equal(Settings.CON_Message10, viewModel.FinishMessage);
            Assert.True(engine.Packages[0].Installed);
            Assert.False(engine.Packages[1].Installed);
        }
    }
}
