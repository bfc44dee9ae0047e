/*
 * Checks page-level rules of the wizard: the custom password check on the Credential page, leaving
 * an unchecked package out of the plan, registration details kept in the registry between runs,
 * and the fallback for an empty install folder. Each test starts a fresh application through Host
 * and reads the static Model and ViewModel it sets up.
 */
using System;
using System.IO;
using System.Linq;
using BurnStub;
using Xunit;

namespace GrapeCity.Bootstrapper.Tests
{
    public class PageTests
    {
        [Fact]
        public void ACustomPasswordMustMatchBeforeItBecomesTheDatabasePassword()
        {
            Host.Start(Host.Engine(new StubPackage("Server")));
            var viewModel = GCBootstrapperApplication.ViewModel;
            var model = GCBootstrapperApplication.Model;
            string defaultPassword = model.WynDBPassword;
            viewModel.AgreementAccepted = true;
            // With the agreement accepted, three Next calls move from DependenciesList through
            // Install and ChooseComponent to Credential.
            viewModel.Next();
            viewModel.Next();
            viewModel.Next();
            Assert.Equal(ViewTypeEnum.Credential, viewModel.CurrentView);
            viewModel.CustomPassword = true;

            // Each pair is rejected the same way. Different values, two empty strings, and a null
            // against a value all keep the page, show the not-matched tip and leave the model's
            // default password untouched.
            foreach (var pair in new[] { new[] { "secret1", "secret2" }, new[] { "", "" }, new[] { null, "secret1" } })
            {
                viewModel.NewPassword = pair[0];
                viewModel.ConfirmNewPassword = pair[1];
                viewModel.Next();
                Assert.Equal(ViewTypeEnum.Credential, viewModel.CurrentView);
                Assert.Equal(Resources.Resources.tip_IISSetting_NotMatchedPassword, viewModel.CredentialTip);
                Assert.Equal(defaultPassword, model.WynDBPassword);
            }

            viewModel.NewPassword = "secret1";
            viewModel.ConfirmNewPassword = "secret1";
            // A matching non-empty pair moves on to UserRegistration, stores the password in the
            // model and clears the tip to an empty string.
            viewModel.Next();
            Assert.Equal(ViewTypeEnum.UserRegistration, viewModel.CurrentView);
            Assert.Equal("secret1", model.WynDBPassword);
            Assert.Equal(string.Empty, viewModel.CredentialTip);
        }

        [Fact]
        public void AnUncheckedPackageIsPlannedAbsentAndTheInstallSkipsDatabaseOptions()
        {
            var engine = Host.Engine(new StubPackage("Server"), new StubPackage("Portal"));
            Host.Start(engine);
            var viewModel = GCBootstrapperApplication.ViewModel;
            // AllComponentsInstall is true right after detect, and unchecking Portal turns it
            // false.
            Assert.True(viewModel.AllComponentsInstall);

            viewModel.Packages.Single(p => p.Id == "Portal").IsChecked = false;
            // Portal is planned absent, so only the first engine package ends installed. The
            // install then goes to Finish without the DatabaseOptions page that a full install
            // shows.
            viewModel.InstallCommand.Execute(null);

            Assert.False(viewModel.AllComponentsInstall);
            Assert.True(engine.Packages[0].Installed);
            Assert.False(engine.Packages[1].Installed);
            Assert.Equal(ViewTypeEnum.Finish, viewModel.CurrentView);
        }

        [Fact]
        public void RegistrationIsSavedOnInstallAndPrefilledNextTime()
        {
            Host.Start(Host.Engine(new StubPackage("Server")));
            var viewModel = GCBootstrapperApplication.ViewModel;
            // A GUID in "N" form, 32 hex digits without hyphens, makes the address unique, so a
            // value already in the registry cannot pass the checks.
            string mail = "user" + Guid.NewGuid().ToString("N") + "@example.com";
            viewModel.RegisterEmail = mail;
            viewModel.RegisterName = "Test User";
            viewModel.RegisterPhone = "555-0100";

            viewModel.InstallCommand.Execute(null);
            // Starting a second application rebuilds the static view model, whose registration
            // fields are read back from the machine's registry as written by the install.
            Host.Start(Host.Engine(new StubPackage("Server")));

            Assert.Equal(mail, Util.GetInfoFromRegister("MailAddress"));
            Assert.Equal(mail, GCBootstrapperApplication.ViewModel.RegisterEmail);
            Assert.Equal("Test User", GCBootstrapperApplication.ViewModel.RegisterName);
            Assert.Equal("555-0100", GCBootstrapperApplication.ViewModel.RegisterPhone);
        }

        [Fact]
        public void AnEmptiedInstallFolderFallsBackToTheDefaultFolder()
        {
            Host.Start(Host.Engine(new StubPackage("Server")));
            var model = GCBootstrapperApplication.Model;

            // An empty path is not kept. The model substitutes the Program Files folder joined
            // with DEFAULT_INSTALL_DIR and writes the same value to the engine's DefaultInstallDir
            // variable.
            model.InstallPath = string.Empty;

            string expected = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), Settings.DEFAULT_INSTALL_DIR);
            Assert.Equal(expected, model.InstallPath);
            Assert.Equal(expected, model.Engine.StringVariables["DefaultInstallDir"]);
        }
    }
}
