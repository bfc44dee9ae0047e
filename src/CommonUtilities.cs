/*
 * Startup helpers: one recovers an earlier installation folder from a registered Windows service's
 * configuration, the other stops the bundle on a 32-bit OS. Both swallow failures: the lookup
 * returns an empty string, and the quit path ignores any exception so control returns to the
 * caller.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.Diagnostics;
using System.IO;

namespace GrapeCity.Bootstrapper
{
    internal class CommonUtilities
    {
        public static string GetInstallPathByOldPath()
        {
            try
            {
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "cmd.exe";
                // Redirecting standard input and output requires UseShellExecute to be false; the
                // sc query is typed into cmd.exe rather than passed as arguments.
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardInput = true;
                startInfo.RedirectStandardOutput = true;
                startInfo.CreateNoWindow = true;
                process.StartInfo = startInfo;
                process.Start();
                process.StandardInput.WriteLine("sc qc ForguncyServerService");
                process.StandardInput.Flush();
                // Closing input ends the cmd.exe session, which is what lets WaitForExit return.
                process.StandardInput.Close();
                process.WaitForExit();
                string output = process.StandardOutput.ReadToEnd();
                var arr = output.Split(new string[]{ "\r\n"}, StringSplitOptions.None);
                // Takes the text after the first " :" on the BINARY_PATH_NAME line; if no line
                // matches, FirstOrDefault yields null, the Split throws, and the catch returns an
                // empty string.
                var installPath = arr.FirstOrDefault(i => i.Contains("BINARY_PATH_NAME")).Split(new string[] {" :"}, StringSplitOptions.None)[1];
                if(installPath.StartsWith(" \"") && installPath.EndsWith("\""))
                {
                    // A quoted path arrives as space, quote, path, quote; starting at index 2 and
                    // taking length minus 3 drops those three characters.
                    installPath = installPath.Substring(2, installPath.Length - 3);
                }
                // Climbs three parents from the executable, e.g. C:\A\B\C\svc.exe gives C:\A\B\C,
                // then C:\A\B, then C:\A, which is returned.
                return Directory.GetParent(Directory.GetParent(Directory.GetParent(installPath).FullName).FullName).FullName;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public static void CheckOSNeed64Bit(GCBootstrapperApplication gcba)
        {
            if (!Util.Isx64OS())
            {
                MessageBox.Show("不支持在32位操作系统上安装活字格，请在64位操作系统上安装！", "活字格设计器", MessageBoxButton.OK, MessageBoxImage.Error);
                try
                {
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Check:" + nameof(GCBootstrapperApplication) + "." + "Run" + "():NotSupport32Bit");
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Check:" + nameof(GCBootstrapperApplication) + "." + "Run" + "():" + "BeforeEngineQuit");
                    if (gcba.Engine != null)
                    {
                        if (GCBootstrapperApplication.Model != null)
                        {
                            // The model's result becomes the exit code when a model exists,
                            // otherwise 0.
                            gcba.Engine.Quit(GCBootstrapperApplication.Model.Result);
                        }
                        else
                        {
                            gcba.Engine.Quit(0);
                        }
                    }

                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Check:" + nameof(GCBootstrapperApplication) + "." + "Run" + "():" + "AfterEngineQuit");
                }
                catch
                {
                }
            }
        }
    }
}
