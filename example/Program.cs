using System;
using BurnStub;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Example
{
    /// <summary>
    /// Does the host's part for a bundle of three packages: the engine stand-in, the application
    /// created through BootstrapperApplicationFactory from BootstrapperCore.config (this program's
    /// config file), and its start as Burn does it. The wizard window shows where WPF runs.
    /// </summary>
    internal static class Program
    {
        private static int Main()
        {
            var engine = new BurnEngine(new StubPackage("Netcore64"), new StubPackage("vc"), new StubPackage("Server"));
            engine.Variables["VCx64Exist"] = 0L;
            engine.Variables["VCConfirmExist"] = 0L;
            engine.Variables["VC2013x64Exist"] = 1L;
            engine.CreateApplication(LaunchAction.Install);

            int exitCode = engine.Run();

            engine.LogLines.ForEach(Console.WriteLine);
            Console.WriteLine("Exit code: " + exitCode);
            return exitCode;
        }
    }
}
