/*
 * Drives single actions of the view model against a BurnEngine built by Host.Engine and started by
 * Host.Start. Starting it fills the static GCBootstrapperApplication.ViewModel and Model that each
 * test then reads. The tests cover the database login check, committing the password on the
 * DatabaseOptions page, the error report built after a failed install, and the text returned when
 * a service does not start.
 */
using System;
using BurnStub;
using Xunit;

namespace GrapeCity.Bootstrapper.Tests
{
    public class ActionTests
    {
        [Fact]
        public void TestLogsInToTheDatabaseServerWithThePagePassword()
        {
            Host.Start(Host.Engine(new StubPackage("Server")));
            var viewModel = GCBootstrapperApplication.ViewModel;
            // The port goes on the model while the password goes on the view model. Both come from
            // environment variables, so this test needs a reachable database server set up outside
            // the code, and an unset variable gives null.
            GCBootstrapperApplication.Model.WynDBPort = Environment.GetEnvironmentVariable("BOOTSTRAPPER_TEST_DB_PORT");

            viewModel.DatabasePassword = Environment.GetEnvironmentVariable("BOOTSTRAPPER_TEST_DB_PASSWORD");
            // TestDatabaseConnection reports its outcome as resource text rather than a flag, so
            // the assertions compare whole strings.
            Assert.Equal(Resources.Resources.text_Test_LoginSuccessfullyMessage, viewModel.TestDatabaseConnection());

            viewModel.DatabasePassword = "wrong";
            Assert.Equal(Resources.Resources.text_Test_LoginEnginFailedMessage, viewModel.TestDatabaseConnection());
        }

        [Fact]
        public void CommitOnDatabaseOptionsStoresThePasswordAndShowsFinish()
        {
            Host.Start(Host.Engine(new StubPackage("Server")));
            var viewModel = GCBootstrapperApplication.ViewModel;
            // Installing straight from the first page with a lone Server package stops on
            // DatabaseOptions, with the page's password prefilled from the model.
            viewModel.InstallCommand.Execute(null);
            Assert.Equal(ViewTypeEnum.DatabaseOptions, viewModel.CurrentView);
            Assert.Equal(GCBootstrapperApplication.Model.WynDBPassword, viewModel.DatabasePassword);

            viewModel.DatabasePassword = "changed1";
            // Commit copies the edited password back into the model before moving on to Finish.
            viewModel.CommitCommand.Execute(null);

            Assert.Equal("changed1", GCBootstrapperApplication.Model.WynDBPassword);
            Assert.Equal(ViewTypeEnum.Finish, viewModel.CurrentView);
        }

        [Fact]
        public void TheFailureReportCarriesTheCodeAndTheRegistration()
        {
            // The failure code makes the install fail; unchecked is needed because the value has
            // its top bit set and so exceeds int.MaxValue.
            Host.Start(Host.Engine(new StubPackage("Server", failure: unchecked((int)0x80070005))));
            var viewModel = GCBootstrapperApplication.ViewModel;
            viewModel.RegisterEmail = "report@example.com";
            viewModel.RegisterName = "Report User";
            viewModel.RegisterPhone = "555-0199";
            viewModel.InstallCommand.Execute(null);
            Assert.True(viewModel.ShowCommit);

            var report = viewModel.CreateErrorContent();

            // The code is rendered as 0x followed by eight hex digits, and ToString repeats it
            // after the "Error Code:" label.
            Assert.Equal("0x80070005", report.ErrorCode);
            Assert.Equal("report@example.com", report.MailAddress);
            Assert.Equal("Report User", report.UserName);
            Assert.Equal("555-0199", report.Phone);
            Assert.Equal(Environment.MachineName, report.HostName);
            Assert.Equal(GCBootstrapperApplication.Model.Version.ToString(), report.ProductVersion);
            Assert.Contains("Error Code:0x80070005", report.ToString());
        }

        [Fact]
        public void AServiceThatCannotStartGivesTheFailureText()
        {
            Host.Start(Host.Engine(new StubPackage("Server")));

            // StartService reports the failure by returning the Information text rather than
            // throwing.
            Assert.Equal(Information.StartFailed_402, GCBootstrapperApplication.ViewModel.StartService());
        }
    }
}
