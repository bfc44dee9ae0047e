/*
 * Static helpers for an installer bootstrapper: registry reads and writes, machine checks (OS
 * version and edition, RAM, CPU, disk space, free TCP ports, installed runtimes and packages),
 * process launching, a settings file, and an error report sent by mail. Opening a key in a chosen
 * 32- or 64-bit registry view goes through OpenSubKey. It reads the parent key's raw handle by
 * reflection, reopens the child with RegOpenKeyEx and wraps the new handle back into a
 * RegistryKey; IsHomeEdition, IsKBInstalled, RelatedBundleDetected and GetOldInstallationFolder
 * use it. Most checks swallow exceptions and fall back to a neutral result (null, false, 0 or
 * empty), and diagnostics go through GCBootstrapperApplication.AddLog. The mail report reads log
 * paths from the bootstrapper engine's string variables, so the engine model must exist before it
 * runs.
 */
namespace GrapeCity.Bootstrapper
{
    using Ionic.Zip;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Microsoft.Win32;
    using Microsoft.Win32.SafeHandles;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Net;
    using System.Net.Mail;
    using System.Net.NetworkInformation;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.AccessControl;
    using System.Text;

    /// <summary>
    /// Stateless apart from three static fields, so every member can be called in any order; the
    /// methods that return long use 1 for "found or satisfied" and 0 otherwise.
    /// </summary>
    internal class Util
    {
        /// <summary>
        /// Folder under the machine-wide application data directory; SaveConfigruation creates it
        /// on demand before writing settingsFile inside it.
        /// </summary>
        private static string settingsFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"GrapeCity\DragonFly BI");
        private static string settingsFile = Path.Combine(settingsFilePath, "settings.dat");

        /// <summary>
        /// Native registry open; the opened key comes back through phkResult as an int, which
        /// OpenSubKey casts to IntPtr before wrapping it.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int RegOpenKeyEx(IntPtr hKey, string subKey, int ulOptions, int samDesired, out int phkResult);

        /// <summary>
        /// Opens a subkey of this key using the specified registry view.
        /// </summary>
        /// <param name="parentKey">The RegistryKey.</param>
        /// <param name="subKeyName">The string containing the name of the subkey to open.</param>
        /// <param name="options">The RegistryKey options.</param>
        public static RegistryKey OpenSubKey(RegistryKey parentKey, string subKeyName, bool writable, RegWow64Options options)
        {
            // Returns null when the parent is null or its handle is zero, and also when
            // RegOpenKeyEx returns any non-zero status (for example a missing subkey), so callers
            // only need a null check. The view flag in options is OR-ed into the access mask,
            // which lets a 32-bit process reach the 64-bit view or the reverse.
            if (parentKey == null || GetRegistryKeyHandle(parentKey) == IntPtr.Zero)
            {
                return null;
            }

            // Read and write are exclusive here: a writable request asks only for the WriteKey
            // mask, not ReadKey plus WriteKey.
            int samDesired = (int)RegistryRights.ReadKey;
            if (writable)
            {
                samDesired = (int)RegistryRights.WriteKey;
            }

            int result;
            if (RegOpenKeyEx(GetRegistryKeyHandle(parentKey), subKeyName, 0, samDesired | (int)options, out result) == 0)
            {
                // ownsHandle is passed as true, so disposing the returned RegistryKey also closes
                // the native handle opened above.
                return PointerToRegistryKey((IntPtr)result, writable, true, options);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// RegistryKey exposes no public handle on this framework target, so the private "hkey"
        /// SafeHandle field is read by reflection. If the field name differs on a runtime, GetField
        /// returns null and the next line throws.
        /// </summary>
        private static IntPtr GetRegistryKeyHandle(RegistryKey registryKey)
        {
            Type ownerType = typeof(RegistryKey);
            FieldInfo field = ownerType.GetField("hkey", BindingFlags.NonPublic | BindingFlags.Instance);
            SafeHandle safeKey = (SafeHandle)field.GetValue(registryKey);
            IntPtr dangerousHandle = safeKey.DangerousGetHandle();
            return dangerousHandle;
        }

        /// <summary>
        /// Builds a managed RegistryKey around a raw handle through non-public constructors. The
        /// handle is first wrapped in SafeRegistryHandle(IntPtr, bool), and that wrapper then goes
        /// into the RegistryKey constructor that matches the running CLR.
        /// </summary>
        private static RegistryKey PointerToRegistryKey(IntPtr hKey, bool writable, bool ownsHandle, RegWow64Options options)
        {
            // Create a new Registry handle using the handle from the win32 call
            BindingFlags privateConstructors = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

            // SafeRegistryHandle is looked up in the same assembly that defines
            // SafeHandleZeroOrMinusOneIsInvalid, because the type is not public on older runtimes.
            Assembly securityAssembly = typeof(SafeHandleZeroOrMinusOneIsInvalid).Assembly;
            Type safeRegistryHandleType = securityAssembly.GetType("Microsoft.Win32.SafeHandles.SafeRegistryHandle");
            Type[] safeRegistryHandleConstructorTypes = new Type[] { typeof(IntPtr), typeof(bool) };
            ConstructorInfo safeRegistryHandleConstructor = safeRegistryHandleType.GetConstructor(privateConstructors, null, safeRegistryHandleConstructorTypes, null);
            object safeHandle = safeRegistryHandleConstructor.Invoke(new object[] { hKey, ownsHandle });

            // Create a new Registry key using the private constructor using the handle
            Type registryKeyType = typeof(RegistryKey);

            RegistryKey result = null;
            // CLR 2 has RegistryKey(SafeRegistryHandle, bool), while CLR 4 and later add a
            // RegistryView parameter, so the constructor signature is chosen by the runtime's
            // major version.
            if (Environment.Version.Major < 4)
            {
                Type[] registryKeyConstructorTypes = new Type[] { safeRegistryHandleType, typeof(bool) };
                ConstructorInfo registryKeyConstructor = registryKeyType.GetConstructor(privateConstructors, null, registryKeyConstructorTypes, null);

                result = (RegistryKey)registryKeyConstructor.Invoke(new object[] { safeHandle, writable });
            }
            else
            {
                Type registryViewType = securityAssembly.GetType("Microsoft.Win32.RegistryView");
                Type[] registryKeyConstructorTypes = new Type[] { safeRegistryHandleType, typeof(bool), registryViewType };
                ConstructorInfo registryKeyConstructor = registryKeyType.GetConstructor(privateConstructors, null, registryKeyConstructorTypes, null);

                // The numeric value of options is passed through as a RegistryView via
                // Enum.ToObject, with no mapping between the two enums.
                result = (RegistryKey)registryKeyConstructor.Invoke(new object[] { safeHandle, writable, Enum.ToObject(registryViewType, options) });
            }

            return result;
        }

        /// <summary>
        /// Reads one value from the per-user vendor key. It returns null if any key along the path
        /// is missing, the value is absent, or any exception occurs; otherwise it returns the
        /// value's ToString().
        /// </summary>
        internal static string GetInfoFromRegister(string key)
        {
            try
            {
                // The null-conditional chain stops at the first missing subkey, so registryKey is
                // null rather than an exception being thrown.
                using (var registryKey = Registry.CurrentUser.OpenSubKey("SOFTWARE")?.OpenSubKey("GrapeCity")?.OpenSubKey("Wyn"))
                {
                    if (registryKey == null)
                    {
                        return null;
                    }
                    return registryKey.GetValue(key)?.ToString();
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Counterpart of GetInfoFromRegister. CreateSubKey opens the key or creates it if it is
        /// missing, the value is stored as a string, and every failure is silently ignored.
        /// </summary>
        internal static void SaveInfoToRegister(string key, string value)
        {
            try
            {
                using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\GrapeCity\Wyn"))
                {
                    rk.SetValue(key, value);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps free-form database names to canonical provider names, ignoring case: "MS SQL
        /// Server" becomes "SqlServer" and "postgresql" becomes "Postgres". Unknown names return
        /// null, and a null argument throws at ToLower.
        /// </summary>
        internal static string FormatDatabaseType(string databaseType)
        {
            switch (databaseType.ToLower())
            {
                case "sqlserver":
                case "sql server":
                case "microsoft sql server":
                case "ms sql server":
                    return "SqlServer";

                case "mysql":
                    return "MySql";

                case "postgres":
                case "postgresql":
                    return "Postgres";

                case "oracle":
                    return "Oracle";
            }

            return null;
        }

        /// <summary>
        /// Escapes text for embedding in a quoted string that goes through two levels of
        /// unescaping. A backslash becomes four backslashes, and each single or double quote gets
        /// three backslashes in front of it, so a\b'c turns into a\\\\b\\\'c. Null passes through
        /// unchanged.
        /// </summary>
        public static string ReplaceString(string content)
        {
            if (content == null)
            {
                return content;
            }

            // The backslash replacement must run first; otherwise the backslashes added in front
            // of the quotes would be doubled again.
            return content.Replace(@"\", @"\\\\")
                          .Replace(@"'", @"\\\'")
                          .Replace(@"""", @"\\\""");
        }

        /// <summary>
        /// Returns a user-facing warning when free space is too low, or null when space is enough
        /// or the check fails. When the install path and the common application data folder share a
        /// root, that one drive needs 1.5 GB. When the roots differ, the install drive needs 1 GB
        /// and the data drive needs 500 MB.
        /// </summary>
        internal static string GetDiskSpaceDetectInfo(string installPath)
        {
            try
            {
                var installDisk = Path.GetPathRoot(installPath);
                // Despite the variable name, this is the root of the CommonApplicationData folder,
                // not of the desktop.
                var desktopDisk = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                if (installDisk.Equals(desktopDisk, StringComparison.InvariantCultureIgnoreCase))
                {
                    var dirve = new DriveInfo(installDisk);
                    var spaceValue = dirve.AvailableFreeSpace / 1024 / 1024;
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, string.Format("The {0} dirve space is {1} MB", dirve.Name, spaceValue));
                    // Example: with 1,200 MB free on the shared drive, 1,200 MB is below 1,536 MB,
                    // so the 1.5 GB message reports 1200MB; the MB figure is integer-divided and
                    // so rounds down.
                    if (dirve.IsReady && (dirve.AvailableFreeSpace < 1024 * 1024 * 1024 * 1.5))
                    {
                        return string.Format("The available free space on disk {0} is {1}MB. Make sure it is greater than 1.5GB", dirve.Name.Substring(0, 1), spaceValue);
                    }
                }
                else
                {
                    var installDrive = new DriveInfo(installDisk);
                    var desktopDrive = new DriveInfo(desktopDisk);
                    var installSpace = installDrive.AvailableFreeSpace / 1024 / 1024;
                    var desktopSpace = desktopDrive.AvailableFreeSpace / 1024 / 1024;
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, string.Format("The {0} dirve space is {1} MB", installDrive.Name, installSpace));
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, string.Format("The {0} dirve space is {1} MB", desktopDrive.Name, desktopSpace));

                    // The combined message is checked first, so when both drives are short one
                    // message names both. Example: an install drive with 800 MB and a data drive
                    // with 2 GB skips this check and hits the 1 GB check below.
                    if (installDrive.AvailableFreeSpace < 1024 * 1024 * 1024 && desktopDrive.AvailableFreeSpace < 500 * 1024 * 1024)
                    {
                        return "Disk " + desktopDrive.Name.Substring(0, 1) + " and " + installDrive.Name.Substring(0, 1) + " are short of available free space. Make sure they are greater than 500MB and 1GB respectively";
                    }
                    if (installDrive.AvailableFreeSpace < 1024 * 1024 * 1024)
                    {
                        return string.Format("The available free space on disk {0} is {1}MB. Make sure it is greater than 1GB", installDrive.Name.Substring(0, 1), installSpace);
                    }
                    if (desktopDrive.AvailableFreeSpace < 500 * 1024 * 1024)
                    {
                        return string.Format("The available free space on disk {0} is {1}MB. Make sure it is greater than 500MB", desktopDrive.Name.Substring(0, 1), desktopSpace);
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Runs a program hidden with redirected output, optionally as another account, waits for
        /// it to exit, and returns its exit code and standard output; standard error is redirected
        /// but never read. Failures become ExitCode -1 with a message rather than exceptions.
        /// </summary>
        public static ProcessResultMode StartProcessEx(string filePath, string arguments, bool tryAgain, string workingDirectory = "", string accountName = null, string accountPassword = null)
        {
            try
            {
                var info = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    FileName = filePath,
                    Arguments = arguments,
                    WorkingDirectory = workingDirectory
                };
                // Credentials apply only when both name and password are non-empty. The password
                // is copied character by character into a SecureString because
                // ProcessStartInfo.Password takes that type.
                if (!string.IsNullOrEmpty(accountName) && !string.IsNullOrEmpty(accountPassword))
                {
                    SecureString securePassword = new SecureString();
                    foreach (char c in accountPassword.ToCharArray())
                    {
                        securePassword.AppendChar(c);
                    }
                    info.Password = securePassword;

                    if (accountName.Contains(@"\"))
                    {
                        int slashIndex = accountName.IndexOf(@"\");
                        info.Domain = accountName.Substring(0, slashIndex);
                        info.UserName = accountName.Substring(slashIndex + 1);
                    }
                    else
                    {
                        info.UserName = accountName;
                    }
                }

                // UseShellExecute is false, which Process.Start requires both for redirected
                // streams and for starting under alternate credentials.
                Process proc = Process.Start(info);

                proc.WaitForExit();
                string output;
                using (StreamReader reader = proc.StandardOutput)
                {
                    output = reader.ReadToEnd();
                }

                return new ProcessResultMode
                {
                    ExitCode = proc.ExitCode,
                    Message = output
                };
            }
            catch (Exception e)
            {
                // The code treats native error 1326 as a bad account name or password, and only
                // when an account was supplied; that case returns before logging and before the
                // dotnet retry.
                if (e is Win32Exception && ((e as Win32Exception).NativeErrorCode == 1326) && !string.IsNullOrEmpty(accountName))
                {
                    return new ProcessResultMode
                    {
                        ExitCode = -1,
                        Message = "The account name or password is invalid",
                    };
                }

                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "StartProcessEx service expection. Expcetion message " + e.Message);

                // Fallback for a bare "dotnet" command that cannot be started (for example, when
                // it is not on PATH): it retries once with dotnet\dotnet.exe under the default
                // Program Files folder. Passing tryAgain as false stops further recursion.
                if (tryAgain && filePath == "dotnet")
                {
                    string dotnetPath = Path.Combine(GetDefaultInstallPath(), @"dotnet\dotnet.exe");
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, "dotnetPath is " + dotnetPath);
                    return StartProcessEx(dotnetPath, arguments, false, workingDirectory, accountName, accountPassword);
                }

                return new ProcessResultMode
                {
                    ExitCode = -1,
                    Message = e.Message,
                };
            }
        }

        /// <summary>
        /// Runs a program elevated and hidden, waits for it, and returns its exit code, or -1 when
        /// it could not be started. No output is captured, because shell execution cannot redirect
        /// streams.
        /// </summary>
        public static int RunProcess(string filePath, string arguments, bool tryAgain, string workingDirectory = "")
        {
            int exitCode = 0;

            if (string.IsNullOrEmpty(workingDirectory))
            {
                workingDirectory = Environment.CurrentDirectory;
            }

            // The "runas" verb requests elevation and only works with UseShellExecute true; an
            // empty working directory has already been replaced by the current directory.
            var info = new ProcessStartInfo
            {
                UseShellExecute = true,
                WorkingDirectory = workingDirectory,
                FileName = filePath,
                Arguments = arguments,
                Verb = "runas",
                WindowStyle = ProcessWindowStyle.Hidden,
            };

            try
            {
                var proc = Process.Start(info);
                proc.WaitForExit();

                exitCode = proc.ExitCode;
            }
            catch (Exception e)
            {
                exitCode = -1;

                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "RunProcess service expection. Expcetion message " + e.Message);

                if (tryAgain && filePath == "dotnet")
                {
                    string dotnetPath = Path.Combine(GetDefaultInstallPath(), @"dotnet\dotnet.exe");

                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, "dotnetPath is " + dotnetPath);

                    return RunProcess(dotnetPath, arguments, false, workingDirectory);
                }
            }

            return exitCode;
        }

        /// <summary>
        /// get the default installation path
        /// </summary>
        public static string GetDefaultInstallPath()
        {
            // On a 64-bit OS, %ProgramW6432% gives the native Program Files folder even from a
            // 32-bit process, where the ProgramFiles special folder would point to the x86 folder.
            string installPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

            if (Isx64OS())
            {
                installPath = Environment.ExpandEnvironmentVariables("%ProgramW6432%");
            }
            return installPath;
        }

        /// <summary>
        /// 获取一个未被使用的tcp端口，如果需要也可以判断udp端口。
        /// </summary>
        /// <param name="expectedPort">期待的端口</param>
        /// <param name="excludedPorts">需要排除的端口号</param>
        /// <returns>可用的端口号，如果没有可用端口则返回-1</returns>
        public static int GetAvailableTcpPort(int expectedPort, int[] excludedPorts = null)
        {
            // Only active TCP listeners count as used; established connections and UDP ports are
            // not considered.
            var usedPortList = IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Select(t => t.Port).ToList();

            if (excludedPorts != null && excludedPorts.Count() > 0)
            {
                // Excluded ports are merged in so that they are skipped exactly like ports that
                // are in use.
                usedPortList = usedPortList.Concat(excludedPorts).Distinct().ToList();
            }
            if (!usedPortList.Contains(expectedPort))
            {
                return expectedPort;
            }

            // The search starts just above the expected port and never below 1024. Example: 8080
            // is in use and 8081 is free, so 8081 is returned; with an expected port of 80 in use,
            // the search starts at 1024.
            int newPort = Math.Max(1024, expectedPort + 1); //系统预留“<1024的端口号”
            while (usedPortList.Contains(newPort))
            {
                //在端口范围之内找一个可用端口，如果没有就返回-1
                if (65535 == newPort)
                {
                    // When 65535 is reached and still in use, the search wraps to 1024 only if it
                    // did not already start there. Returning -1 once newPort comes back to
                    // expectedPort ends a full cycle with no free port.
                    if (expectedPort <= 1024)
                    {
                        return -1;
                    }
                    else
                    {
                        newPort = 1024;
                    }
                }
                else if (newPort == expectedPort)
                {
                    return -1;
                }
                else
                {
                    newPort++;
                }
            }

            return newPort;
        }

        /// <summary>
        /// Reads the file's current ACL, appends an allow or deny rule for the account, and writes
        /// it back; exceptions (for example, a missing file or an unknown account) propagate to the
        /// caller.
        /// </summary>
        public static void AddFileSecurity(string fileName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            FileSecurity fileSecurity = File.GetAccessControl(fileName);
            fileSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));
            File.SetAccessControl(fileName, fileSecurity);
        }

        /// <summary>
        /// Writes the settings blob to settingsFile, or deletes the file when the array is empty,
        /// and returns true on success. A new file gets FullControl for the local Users group so
        /// that non-elevated processes can rewrite it later. Any exception, including a null array,
        /// is logged with its stack trace and gives false.
        /// </summary>
        internal static bool SaveConfigruation(byte[] configData)
        {
            try
            {
                if (!Directory.Exists(settingsFilePath))
                {
                    Directory.CreateDirectory(settingsFilePath);
                }

                // An empty array means "clear settings": the file is removed, and an absent file
                // is not an error.
                if (configData.Length == 0)
                {
                    if (File.Exists(settingsFile))
                    {
                        File.Delete(settingsFile);
                    }
                }
                else
                {
                    // File.Create truncates an existing file, so the old settings are fully
                    // replaced.
                    using (FileStream fs = File.Create(settingsFile))
                    {
                        fs.Write(configData, 0, configData.Length);
                        fs.Flush();
                    }

                    AddFileSecurity(settingsFile, "Users", System.Security.AccessControl.FileSystemRights.FullControl, AccessControlType.Allow);
                }

                return true;
            }
            catch (Exception ex)
            {
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, string.Format(@"Check:SaveConfigruation(): {0}", ex.StackTrace));
            }

            return false;
        }

        /// <summary>
        /// Result of StartProcessEx: the exit code, or -1 when the launch failed, plus the captured
        /// standard output or an error message.
        /// </summary>
        internal class ProcessResultMode
        {
            internal int ExitCode { get; set; }
            internal string Message { get; set; }
        }

        /// <summary>
        /// Null becomes an empty string instead of throwing; otherwise the text is encoded as UTF-8
        /// before Base64, so "ab" gives "YWI=".
        /// </summary>
        public static string ToBase64(string s)
        {
            if (s == null)
            {
                return "";
            }

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        }

        /// <summary>
        /// A 64-bit process implies a 64-bit OS; a 32-bit process is on a 64-bit OS only when it
        /// runs under WOW64.
        /// </summary>
        public static bool Isx64OS()
        {
            return IntPtr.Size == 8 || InternalCheckIsWow64();
        }

        private static bool InternalCheckIsWow64()
        {
            // The WOW64 query is attempted only on OS version 5.1 or later; older versions report
            // false without calling it. A failed native call also gives false.
            if ((Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor >= 1) || Environment.OSVersion.Version.Major >= 6)
            {
                using (Process p = Process.GetCurrentProcess())
                {
                    bool retVal;
                    if (!NativeMethods.IsWow64Process(p.Handle, out retVal))
                    {
                        return false;
                    }

                    return retVal;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Lower-case process names, without ".exe", whose presence IsAntivirusRunning reports.
        /// </summary>
        private static List<string> artivirus = new List<string>()
        {
            "360tray",
            "qqpctray",
        };

        /// <summary>
        /// Returns true as soon as any running process, lower-cased, exactly matches one of the
        /// listed names.
        /// </summary>
        public static bool IsAntivirusRunning()
        {
            Process[] processlist = Process.GetProcesses();
            foreach (var process in processlist)
            {
                if (artivirus.Contains(process.ProcessName.ToLower()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// All five conditions must hold, and evaluation stops at the first failure; a Home edition
        /// is rejected even when the hardware passes.
        /// </summary>
        public static bool SupportedEnvironment()
        {
            return SupportedRAM() && SupportedCPU() && SupportedOSPlatform() && SupportedOSVersion() && !IsHomeEdition();
        }

        internal static bool SupportedRAM()
        {
            var ramSize = GetRAMDetails();
            // GetRAMDetails rounds to whole gigabytes, so "> 3.9" means at least 4 GB. Example:
            // 3,500,000 KB rounds to 3 and fails. A result of 0 means WMI could not be read, and
            // it is allowed rather than blocking installation.
            return ramSize > 3.9 || ramSize == 0;
        }

        internal static bool SupportedCPU()
        {
            return Environment.ProcessorCount >= 2;
        }

        internal static bool SupportedOSVersion()
        {
            // Requires an OS version of 10.0 or later as reported by Environment.OSVersion.
            return Environment.OSVersion.Version >= new Version(10, 0, 0);
        }

        internal static bool NotRecommendedOS()
        {
            // Matches versions from 6.1.7601 up to, but not including, 10.0, which lie just below
            // the range SupportedOSVersion accepts.
            return Environment.OSVersion.Version >= new Version(6, 1, 7601) && Environment.OSVersion.Version < new Version(10, 0, 0);
        }

        internal static bool SupportedOSPlatform()
        {
            return Isx64OS();
        }

        internal static bool IsHomeEdition()
        {
            try
            {
                // The 64-bit view is used so that a 32-bit process reads the native EditionID
                // rather than a redirected copy. A missing key or value, or any error, counts as
                // not Home.
                using (RegistryKey rs = OpenSubKey(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", false, RegWow64Options.KEY_WOW64_64KEY))
                {
                    if (rs != null)
                    {
                        object osEdition = rs.GetValue("EditionID");
                        if (osEdition != null)
                        {
                            return osEdition.ToString().ToLower().Contains("home");
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Zips whichever bootstrapper logs exist into a fixed file in the temp folder and attaches
        /// the zip to the message; on failure it only logs, so the mail can still be sent without
        /// logs.
        /// </summary>
        private static void SetLogsToAttachment(MailMessage mailMessag)
        {
            try
            {
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Begin add logs to zip.");

                var zipPath = Path.Combine(Path.GetTempPath(), "WynInstallLog.zip");
                // The previous zip is deleted first. If no logs are found, no zip is recreated,
                // and the File.Exists check below then skips the attachment instead of sending
                // stale logs.
                if (File.Exists(zipPath))
                {
                    File.Delete(zipPath);
                }

                List<string> sourceFilePaths = new List<string>();
                AddLogToAttachment(sourceFilePaths, "WixBundleLog");
                AddLogToAttachment(sourceFilePaths, "WixBundleLog_Prepare");
                AddLogToAttachment(sourceFilePaths, "WixBundleLog_WynEnterprise");
                AddLogToAttachment(sourceFilePaths, "WixBundleLog_Server");
                AddLogToAttachment(sourceFilePaths, "WixBundleLog_CotWorker");
                AddLogToAttachment(sourceFilePaths, "WixBundleLog_ReportWorker");
                AddLogToAttachment(sourceFilePaths, "WixBundleLog_Portal");
                AddLogToAttachment(sourceFilePaths, "WixBundleLog_Finish");
                AddLogToAttachment(sourceFilePaths, "WixBundleLog_RestartService");

                if (sourceFilePaths.Count > 0)
                {
                    using (var zip = new ZipFile())
                    {
                        // false with an empty directory name stores every log flat at the archive
                        // root, without its original folder.
                        zip.AddFiles(sourceFilePaths, false, "");
                        zip.Save(zipPath);
                    }
                }

                if (File.Exists(zipPath))
                {
                    mailMessag.Attachments.Add(new Attachment(zipPath));
                }
            }
            catch (Exception ex)
            {
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "set logs to email attachment failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds the file path held in the named engine string variable to the list, but only when
        /// the variable is defined and the file exists on disk; each log is handled independently,
        /// so one failure does not stop the others.
        /// </summary>
        private static void AddLogToAttachment(List<string> documentPaths, string wixVariable)
        {
            try
            {
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "try add log " + wixVariable + ".");
                // The Contains check comes before the indexer read, so an undefined variable is
                // logged and skipped instead of going to the catch block.
                if (!GCBootstrapperApplication.Model.Engine.StringVariables.Contains(wixVariable))
                {
                    GCBootstrapperApplication.AddLog(LogLevel.Verbose, "no log for" + wixVariable);
                    return;
                }

                var value = GCBootstrapperApplication.Model.Engine.StringVariables[wixVariable];
                if (value != null)
                {
                    if (File.Exists(value))
                    {
                        documentPaths.Add(value);
                    }
                }
            }
            catch (Exception ex)
            {
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "add log to email attachment failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Report fields entered by or gathered for the user; ToString gives the plain-text body of
        /// the error mail.
        /// </summary>
        internal class ErrorContent
        {
            public string MailAddress { get; set; }

            public string UserName { get; set; }

            public string Phone { get; set; }

            public string ErrorCode { get; set; }

            public string HostName { get; set; }

            public string OSVersion { get; set; }

            public string ProductVersion { get; set; }

            public override string ToString()
            {
                // Each field goes on its own "Label:value," line, with CRLF separators.
                return string.Format("Error Code:{0},\r\nHost Name:{1},\r\nOS Version:{2},\r\nProduct Version:{3},\r\nMail Address:{4},\r\nUser Name:{5},\r\nPhone:{6},", ErrorCode, HostName, OSVersion, ProductVersion, MailAddress, UserName, Phone);
            }
        }

        /// <summary>
        /// Sends one error report as plain text with the zipped logs attached; any failure to build
        /// or send it is only logged, so the caller never sees an exception.
        /// </summary>
        public static void SendError(ErrorContent errorContent)
        {
            try
            {
                // 创建 smtp 对象
                SmtpClient smtpClient = new SmtpClient("smtp.sendgrid.net", 25);
                smtpClient.Credentials = new NetworkCredential("SMTP_USERNAME", "SMTP_PASSWORD");
                MailMessage mail = new MailMessage("installer@vendor.example", "support@vendor.example", "Failed to install Wyn Enterprise", errorContent.ToString());

                // The attachment step runs before Send because it must add the zip to the message
                // first; if it fails, the mail still goes out without the zip.
                SetLogsToAttachment(mail);

                //发送
                smtpClient.Send(mail);
            }
            catch (Exception ex)
            {
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Send user help email failed: " + ex.Message);
            }
        }

        /// <summary>
        /// Checks the runtime Version value under the 32-bit registry branch for the given
        /// architecture name (for example "x64"). It returns 1 when the installed version is at
        /// least the fixed baseline, and 0 when it is older, unreadable or absent.
        /// </summary>
        public static long IsVC15To22Installed(string sysbit)
        {
            string regPath = @"SOFTWARE\WOW6432Node\Microsoft\VisualStudio\14.0\VC\Runtimes\" + sysbit;
            using (var vcRuntime = Registry.LocalMachine.OpenSubKey(regPath))
            {
                if (vcRuntime != null)
                {
                    var vcRuntimeVersion = vcRuntime.GetValue("Version")?.ToString();
                    if (!string.IsNullOrEmpty(vcRuntimeVersion))
                    {
                        // CompareVersions returns 1 when its second argument is equal or newer, so
                        // the installed version goes second. Example: "v14.32.31332.00" against
                        // the baseline gives 30 < 32, so 1.
                        return CompareVersions("v14.30.30704.00", vcRuntimeVersion);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns 1 when versionB is the same as or newer than versionA, and 0 when versionA is
        /// newer or either string cannot be parsed. A leading "v" is stripped, and missing parts
        /// count as 0.
        /// </summary>
        public static int CompareVersions(string versionA, string versionB)
        {
            try
            {
                // Identical strings short-circuit to 1 without parsing.
                if (versionA == versionB)
                {
                    return 1;
                }

                var splitA = versionA.TrimStart('v').Split('.').Select(i => int.Parse(i)).ToArray();
                var splitB = versionB.TrimStart('v').Split('.').Select(i => int.Parse(i)).ToArray();

                // The shorter version is padded with zeros, so "6.0" and "6.0.0" compare equal,
                // while "6.0.3" against "6.0" gives 0 because 3 > 0.
                var maxLength = splitA.Length >= splitB.Length ? splitA.Length : splitB.Length;
                for (var i = 0; i < maxLength; ++i)
                {
                    var itemA = i < splitA.Length ? splitA[i] : 0;
                    var itemB = i < splitB.Length ? splitB[i] : 0;
                    if (itemA != itemB)
                    {
                        // The first differing component decides: "14.30" against "14.29" returns
                        // 0, and "14.30" against "14.31" returns 1.
                        if (itemA > itemB)
                        {
                            return 0;
                        }
                        return 1;
                    }
                }

                return 1;
            }
            catch (Exception ex)
            {
                GCBootstrapperApplication.AddLog(LogLevel.Error, ex.Message);
                return 0;
            }
        }

        /// <summary>
        /// Returns 1 if any servicing package key name contains KBName as a substring
        /// (case-sensitive), otherwise 0. On a 64-bit OS the 64-bit view is opened so that a 32-bit
        /// process is not redirected.
        /// </summary>
        public static long IsKBInstalled(string KBName)
        {
            string keyname = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\Packages";
            var winLocalMachine = (Isx64OS()) ? OpenSubKey(Registry.LocalMachine, keyname, false, RegWow64Options.KEY_WOW64_64KEY) : Registry.LocalMachine.OpenSubKey(keyname, false);
            if (winLocalMachine != null)
            {
                foreach (string subKeyName in winLocalMachine.GetSubKeyNames())
                {
                    if (subKeyName.Contains(KBName))
                    {
                        return 1;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Runs "dotnet --list-runtimes" through cmd and returns 1 if an ASP.NET Core runtime of
        /// the required version is listed, otherwise 0; errors, including a missing dotnet, also
        /// give 0.
        /// </summary>
        public static long IsNetCoreInstalled()
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, @"Check:whether or not Net Core installed");
            try
            {
                Process p = new Process();
                p.StartInfo.FileName = "cmd.exe";
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.Arguments = "/cdotnet --list-runtimes";
                p.Start();
                // The whole output is read before WaitForExit, so the child cannot block on a full
                // output pipe.
                var lines = p.StandardOutput.ReadToEnd();
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, @"Check:IsNetCoreInstalled() result:" + lines);
                p.WaitForExit();
                p.Close();

                foreach (var line in lines.Split('\n'))
                {
                    var items = line.Split(' ');
                    // Runtime lines look like "Name Version [path]", so items[1] is the version.
                    // Example: "Microsoft.AspNetCore.App 6.0.5 [...]" passes because 6.0.5 is at
                    // least 6.0.3.
                    if (items.Length > 2 && items[0].ToUpper().Contains("ASPNETCORE"))
                    {
                        if (CompareVersions("6.0.3", items[1]) == 1)
                        {
                            return 1;
                        }
                    }

                    // Second test: any ASP.NET Core line containing "6.0." counts as installed,
                    // even a version below 6.0.3 that failed the check above.
                    if (line.Contains("6.0.") && line.ToUpper().Contains("ASPNETCORE"))
                    {
                        return 1;
                    }
                }

                GCBootstrapperApplication.AddLog(LogLevel.Verbose, @"Check:Found Net Core isn't install");
                return 0;
            }
            catch (Exception ex)
            {
                GCBootstrapperApplication.AddLog(LogLevel.Verbose, string.Format(@"Check:IsNetCoreInstalled() exception:{0}", ex));
                return 0;
            }
        }

        /// <summary>
        /// Scans the 32-bit Uninstall entries for a bundle with the same upgrade code and a
        /// strictly higher BundleVersion. It returns true on the first match; an equal or older
        /// version, or no match, gives false. Any exception ends the scan with false.
        /// </summary>
        public static bool RelatedBundleDetected(string bundleUpgradeCode, Version bundleVersion)
        {
            try
            {
                using (var registryKey = OpenSubKey(Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false, RegWow64Options.KEY_WOW64_32KEY))
                {
                    if (registryKey != null)
                    {
                        foreach (var subKeyString in registryKey.GetSubKeyNames())
                        {
                            var subKey = registryKey.OpenSubKey(subKeyString);

                            // BundleUpgradeCode is read as a multi-string and only its first entry
                            // is compared, using exact, case-sensitive string equality.
                            var upgradeCode = subKey.GetValue("BundleUpgradeCode") as string[];
                            var version = subKey.GetValue("BundleVersion");

                            if (upgradeCode != null && upgradeCode.Length > 0)
                            {
                                if (upgradeCode[0] == bundleUpgradeCode && version != null)
                                {
                                    // Version's constructor throws on a malformed BundleVersion,
                                    // and the outer catch then turns that into false.
                                    if (new Version(version.ToString()) > bundleVersion)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Produces "physical-logical" processor counts from WMI, for example "1-8", or an empty
        /// string if the query fails.
        /// </summary>
        internal static string GetCPUDetails()
        {
            StringBuilder cpuResult = new StringBuilder();

            try
            {
                var searcher = new ManagementObjectSearcher("Select * from Win32_ComputerSystem");
                foreach (var obj in searcher.Get())
                {
                    cpuResult.AppendFormat("{0}-{1}", obj["NumberOfProcessors"], obj["NumberOfLogicalProcessors"]);
                }
            }
            catch
            {
            }

            return cpuResult.ToString();
        }

        /// <summary>
        /// Returns total visible memory in whole gigabytes, or 0 when WMI cannot be read. Example:
        /// 16,690,000 KB divided by 1,048,576 is about 15.9, which rounds to 16.
        /// </summary>
        internal static double GetRAMDetails()
        {
            double totalVisibleMemorySize = 0;

            try
            {
                var searcher = new ManagementObjectSearcher("Select * from Win32_OperatingSystem");
                foreach (var obj in searcher.Get())
                {
                    totalVisibleMemorySize = Convert.ToDouble(obj["TotalVisibleMemorySize"]);
                    // TotalVisibleMemorySize is in kilobytes, so dividing by 1,048,576 (1024 ×
                    // 1024) gives gigabytes.
                    totalVisibleMemorySize = Math.Round(totalVisibleMemorySize / 1048576, 0);
                }
            }
            catch
            {
            }

            return totalVisibleMemorySize;
        }

        /// <summary>
        /// Produces "Model-InterfaceType;" for each physical disk reported by WMI, concatenated, or
        /// an empty string on failure.
        /// </summary>
        internal static string GetDiskDetails()
        {
            StringBuilder result = new StringBuilder();
            try
            {
                var searcher = new ManagementObjectSearcher("Select * from Win32_DiskDrive");
                foreach (var obj in searcher.Get())
                {
                    result.AppendFormat("{0}-{1};", obj["Model"], obj["InterfaceType"]);
                }
            }
            catch
            {
            }

            return result.ToString();
        }

        /// <summary>
        /// Joins every value in the per-user vendor key as "name:value" with no separator between
        /// pairs; if the key is missing the result is empty.
        /// </summary>
        internal static string GetErrorDetails()
        {
            StringBuilder errorDetail = new StringBuilder();
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\GrapeCity\Wyn"))
            {
                if (rk != null)
                {
                    foreach (string key in rk.GetValueNames())
                    {
                        // Exceptions are not caught here, so a failure while reading values
                        // reaches the caller.
                        errorDetail.AppendFormat("{0}:{1}", key, rk.GetValue(key).ToString());
                    }
                }
            }

            return errorDetail.ToString();
        }

        /// <summary>
        /// Finds where a previous installation lives. It looks up products that list productCode as
        /// a dependent, then reads InstallLocation from the LocalSystem (S-1-5-18) Windows
        /// Installer product data in the 64-bit view. The first non-empty location is returned,
        /// otherwise an empty string.
        /// </summary>
        internal static string GetOldInstallationFolder(string productCode)
        {
            foreach (var dependentProduct in GetDependencies(FormatGUID(productCode)))
            {
                // Windows Installer product keys use the packed GUID form, so the dependency's
                // GUID is converted with ConvertGuid2KeyName first.
                var productInfoKey = string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\{0}\InstallProperties", ConvertGuid2KeyName(dependentProduct));
                using (var productKey = OpenSubKey(Registry.LocalMachine, productInfoKey, false, RegWow64Options.KEY_WOW64_64KEY))
                {
                    if (productKey != null)
                    {
                        var value = productKey.GetValue("InstallLocation");
                        if (value != null)
                        {
                            var forderPath = value.ToString();
                            if (!string.IsNullOrEmpty(forderPath))
                            {
                                return forderPath;
                            }
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Normalizes any GUID text into the braced "B" form, for example "{0a1b...}" in lower
        /// case; text that does not parse gives an empty string instead of an exception.
        /// </summary>
        private static string FormatGUID(string guidString)
        {
            try
            {
                var guid = new System.Guid(guidString);
                return guid.ToString("B");
            }
            catch
            {
                // ignore
            }

            return string.Empty;
        }

        /// <summary>
        /// Lists the subkey names under HKCR\Installer\Dependencies that parse as GUIDs and have a
        /// Dependents\{productCode} subkey. Any failure, including a missing Dependencies key,
        /// gives the names collected so far, or an empty array.
        /// </summary>
        private static string[] GetDependencies(string productCode)
        {
            var products = new List<string>();
            try
            {
                using (var classesRoot = Registry.ClassesRoot.OpenSubKey("Installer\\Dependencies"))
                {
                    foreach (var product in classesRoot.GetSubKeyNames())
                    {
                        // Non-GUID provider keys are skipped because only GUID-named entries can
                        // be converted into product keys later.
                        if (FormatGUID(product) == string.Empty)
                        {
                            continue;
                        }

                        using (var productKey = classesRoot.OpenSubKey(product))
                        {
                            if (productKey != null)
                            {
                                // productCode arrives already in braced form from FormatGUID,
                                // matching how dependents are named in these keys.
                                using (var dependentsKey = productKey.OpenSubKey("Dependents\\" + productCode))
                                {
                                    if (dependentsKey != null)
                                    {
                                        products.Add(product);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignore
            }

            return products.ToArray();
        }

        /// <summary>
        /// Converts a braced GUID into the packed Windows Installer key name. The first three
        /// groups are reversed whole, and each character pair in the last two groups is swapped.
        /// Example: {12345678-ABCD-EF01-2345-6789ABCDEF01} becomes
        /// 87654321DCBA10FE32547698BADCFE10.
        /// </summary>
        private static string ConvertGuid2KeyName(string guid)
        {
            var result = new StringBuilder();
            var values = guid.Replace("{", "").Replace("}", "").Split('-');
            // Groups 0 to 2 are reversed character by character, so 12345678 becomes 87654321.
            for (var i = 0; i < 3; i++)
            {
                var chars = values[i].ToCharArray();
                Array.Reverse(chars);
                result.Append(chars);
            }

            // Groups 3 and 4 keep their byte order but swap the two characters within each byte,
            // so 2345 becomes 3254.
            for (var i = 3; i < 5; i++)
            {
                var chars = values[i].ToCharArray();
                for (var j = 0; j < chars.Length / 2; j++)
                {
                    result.Append(chars[j * 2 + 1]);
                    result.Append(chars[j * 2]);
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Access masks that OpenSubKey passes to RegOpenKeyEx as samDesired, before the WOW64 view
        /// flag is OR-ed in.
        /// </summary>
        private enum RegistryRights
        {
            ReadKey = 131097,
            WriteKey = 131078,
        }
    }
}
