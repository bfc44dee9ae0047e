/*
 * Checks how detect at startup chooses the install state and first page. No bundle gives the
 * install pages and an installed bundle gives maintenance. A related bundle with MajorUpgrade
 * gives the upgrade page, and one with Downgrade is marked newer. The last test hooks DetectBegin
 * before Start to see which numeric variables are already set.
 */
using System;
using System.Collections.Generic;
using BurnStub;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace GrapeCity.Bootstrapper.Tests
{
    public class StartTests
    {
        [Fact]
        public void DetectWithoutTheBundleOpensTheInstallPages()
        {
            var engine = Host.Engine(new StubPackage("Netcore64"), new StubPackage("Server"));

            Host.Start(engine);

            Assert.Equal(InstallStateEnum.DetectedAbsent, GCBootstrapperApplication.ViewModel.State);
            Assert.Equal(ViewTypeEnum.DependenciesList, GCBootstrapperApplication.ViewModel.CurrentView);
            // Packages keep the order the engine was given.
            Assert.Equal(new[] { "Netcore64", "Server" }, GCBootstrapperApplication.ViewModel.Packages.ConvertAll(p => p.Id));
        }

        [Fact]
        public void DetectWithTheBundleInstalledOpensMaintenance()
        {
            var engine = Host.Engine(new StubPackage("Server", installed: true));
            engine.BundleInstalled = true;

            Host.Start(engine);

            Assert.Equal(InstallStateEnum.DetectedPresent, GCBootstrapperApplication.ViewModel.State);
            Assert.Equal(ViewTypeEnum.Maintenance, GCBootstrapperApplication.ViewModel.CurrentView);
        }

        [Fact]
        public void AnOlderBundleOpensTheUpgradePageAndUpgradeEndsOnFinish()
        {
            var engine = Host.Engine(new StubPackage("Server"));
            engine.RelatedBundles.Add(new StubRelatedBundle { Id = "{OLD}", Version = new Version(1, 0, 0, 0), Operation = RelatedOperation.MajorUpgrade });

            Host.Start(engine);
            var viewModel = GCBootstrapperApplication.ViewModel;
            // Pages is attached after Start, so the Upgrade page shown by detect is not recorded
            // and the list holds only the moves made by UpgradeCommand.
            var pages = Host.Pages(viewModel);

            Assert.True(viewModel.UpgradeWyn);
            Assert.Equal(ViewTypeEnum.Upgrade, viewModel.CurrentView);
            Assert.True(viewModel.ShowUpgrade);
            viewModel.UpgradeCommand.Execute(null);
            // Upgrade goes straight to Progress and then Finish, with no wizard pages in between.
            Assert.Equal(new[] { ViewTypeEnum.Progress, ViewTypeEnum.Finish }, pages.ToArray());
            Assert.True(engine.Packages[0].Installed);
            Assert.Equal(Settings.CON_Message9, viewModel.FinishMessage);
        }

        [Fact]
        public void ANewerBundleIsDetectedAsNewer()
        {
            var engine = Host.Engine(new StubPackage("Server"));
            engine.RelatedBundles.Add(new StubRelatedBundle { Id = "{NEW}", Version = new Version(9, 0, 0, 0), Operation = RelatedOperation.Downgrade });

            Host.Start(engine);

            Assert.Equal(InstallStateEnum.DetectedNewer, GCBootstrapperApplication.ViewModel.State);
            Assert.False(GCBootstrapperApplication.ViewModel.UpgradeWyn);
        }

        [Fact]
        public void TheVariablesThatDependenciesListViewReadsAreSetBeforeDetect()
        {
            var engine = Host.Engine(new StubPackage("Server"));
            // The application is created and started in separate steps here, instead of through
            // Host.Start, so the DetectBegin handler is in place before Start runs.
            var application = (GCBootstrapperApplication)engine.CreateApplication();
            var seen = new List<long>();
            application.DetectBegin += (sender, e) =>
            {
                foreach (var name in new[] { "NetCoreExist", "VC2015_2022x64Installed", "VCx64Exist", "VCConfirmExist", "VC2013x64Exist" })
                {
                    seen.Add(application.Engine.NumericVariables[name]);
                }
            };

            application.Start();

            // Host.Engine sets only the last three names, to 1, 0 and 1; the first two must read 0
            // by the time DetectBegin fires.
            Assert.Equal(new long[] { 0, 0, 1, 0, 1 }, seen);
        }
    }
}
