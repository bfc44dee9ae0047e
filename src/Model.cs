/*
 * Holds the installer's user choices in two ways: shortcut, database and toolbox settings live in
 * Burn engine variables, while connection, email and web settings sit only in private fields of
 * this object. The constructor must run first, because it stores the bootstrapper that Engine and
 * Command read through, and it seeds the install folder variable and the field defaults. Each
 * engine-backed string getter logs the current value, writes a default into the engine when the
 * variable is missing or empty, and then returns the engine's value, so reading such a property
 * can change engine state. Views such as ReadyView set these properties from UI events.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Security;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System.IO;
using DortaLioApplication = GrapeCity.Bootstrapper.GCBootstrapperApplication;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// Model for the DortaLio.
    /// </summary>
    public partial class Model
    {
        /// <summary>
        /// Keys into the engine's variable tables; the properties below read and write under these
        /// names, so renaming one changes which engine variable is used.
        /// </summary>
        private const string BurnBundleLayoutDirectoryVariable = "DefaultInstallDir";
        /// <summary>
        /// Kept in the numeric variable table, unlike the other keys, which all go to the string
        /// table.
        /// </summary>
        private const string AddToolboxAccepted = "DefaultAddToolbox";
        private const string IsDragonflyDesktopShortcutVariable = "IsDragonflyDesktopShortcut";
        private const string IsDragonflyStartMenuShortcutVariable = "IsDragonflyStartMenuShortcut";
        private const string WynDBUserNameVariable = "WynDBUserName";
        private const string WynDBPasswordVariable = "WynDBPassword";
        private const string WynDBPortVariable = "WynDBPort";
        private const string RemoveWynDBDataVariable = "RemoveWynDBData";

        /// <summary>
        /// The fields below are held only in this object; none of the properties in this file
        /// copies them into engine variables.
        /// </summary>
        private string _organizationName;
        private string _adminEmail;
        private SecureString _emailPassword;
        private string _serverName;
        private string _databaseName;
        private string _userName;
        private SecureString _password;
        private SecureString _confirmEmailPassword;
        private bool _isSQLServerAuthenticationType;
        private bool _isHttpUrl = true;
        private int? _portNumber = 80;
        /// <summary>
        /// Filled by the Version getter on first read and returned from then on.
        /// </summary>
        private Version _Version;

        /// <summary>
        /// Instantiates a new instance of the Model class.
        /// </summary>
        /// <param name="bootstrapper">The bootstrapper application.</param>
        public Model(BootstrapperApplication bootstrapper)
        {
            DortaLioApplication.AddLog(LogLevel.Verbose, "Enter:Model.ctor");
            // Must be assigned before the next statement, because Engine is read through
            // Bootstrapper.Engine and would fail without it.
            this.Bootstrapper = bootstrapper;
            // Set the default installation folder.
            this.Engine.StringVariables[BurnBundleLayoutDirectoryVariable] 
                = Path.Combine(Util.GetDefaultInstallPath(), "Wyn Enterprise");

            // Default connection values: the local machine name as server, a fixed database name,
            // the sa user and SQL Server authentication.
            this._serverName = Environment.MachineName;
            this._databaseName = "MasumeDB";
            this._userName = "sa";
            this._isSQLServerAuthenticationType = true;
            this._portNumber = 80;
            this._isHttpUrl = true;

            DortaLioApplication.AddLog(LogLevel.Verbose, "Leave:Model.ctor");
        }

        /// <summary>
        /// Gets whether the add toolbox checkbox was checked on the Begin view.
        /// </summary>
        public bool AddToolbox
        {
            get
            {
                DortaLioApplication.AddLog(LogLevel.Verbose, "Enter:Model.get_AddToolbox");
                // The diagnostic read is wrapped so that if indexing the variable throws, only the
                // exception message is logged and the getter still reaches its own Contains check.
                try
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, "check:Model.get_AddToolbox:"
                        + Engine.NumericVariables[AddToolboxAccepted]);
                }
                catch (Exception checkEx)
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, checkEx.Message);
                }
                // Contains guards the indexer, so an unset variable reads as false; any nonzero
                // value, not only 1, reads as true.
                return Engine.NumericVariables.Contains(AddToolboxAccepted) && (Engine.NumericVariables[AddToolboxAccepted] != 0);
            }
            // Stored as 1 or 0 so that the getter's nonzero test gives back the same bool.
            set { Engine.NumericVariables[AddToolboxAccepted] = value ? 1 : 0; }
        }

        /// <summary>
        /// Gets the Bootstrapper.
        /// </summary>
        public BootstrapperApplication Bootstrapper { get; private set; }

        /// <summary>
        /// Gets the Bootstrap Command.
        /// </summary>
        public Command Command { get { return this.Bootstrapper.Command; } }

        /// <summary>
        /// Gets the Bootstrap Engine.
        /// </summary>
        public Engine Engine { get { return this.Bootstrapper.Engine; } }

        /// <summary>
        /// Gets or sets the result of the upgrade.
        /// </summary>
        public int Result { get; set; }

        /// <summary>
        /// Gets the version of the bootstrapper.
        /// </summary>
        public Version Version
        {
            get
            {
                if (this._Version == null)
                {
                    FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    this._Version = new Version(fvi.FileVersion);
                }
                return _Version;
            }
        }

        public int ErrorCode { get; set; }

        /// <summary>
        /// Engine-backed string whose getter falls back to "TRUE" when the variable is unset or
        /// empty; ReadyView writes "TRUE" or "FALSE" here from its checkbox.
        /// </summary>
        public string IsDragonflyDesktopShortcut
        {
            get
            {
                DortaLioApplication.AddLog(LogLevel.Verbose, "Enter:Model.get_IsDragonflyDesktopShortcut");
                try
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, "check:Model.get_IsDragonflyDesktopShortcut:"
                        + Engine.StringVariables[IsDragonflyDesktopShortcutVariable]);
                }
                catch (Exception checkEx)
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, checkEx.Message);
                }
                // The default is written into the engine, not only returned, so after the first
                // read the variable exists even if nothing set it; setting an empty string makes
                // the next read restore "TRUE".
                if (!Engine.StringVariables.Contains(IsDragonflyDesktopShortcutVariable) ||
                    string.IsNullOrEmpty(Engine.StringVariables[IsDragonflyDesktopShortcutVariable]))
                {
                    Engine.StringVariables[IsDragonflyDesktopShortcutVariable] = "TRUE";
                }
                return Engine.StringVariables[IsDragonflyDesktopShortcutVariable];
            }
            set
            {
                this.Engine.StringVariables[IsDragonflyDesktopShortcutVariable] = value;
            }
        }

        /// <summary>
        /// Same pattern as IsDragonflyDesktopShortcut, with its own engine variable and the same
        /// "TRUE" default.
        /// </summary>
        public string IsDragonflyStartMenuShortcut
        {
            get
            {
                DortaLioApplication.AddLog(LogLevel.Verbose, "Enter:Model.get_IsDragonflyStartMenuShortcut");
                try
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, "check:Model.get_IsDragonflyStartMenuShortcut:"
                        + Engine.StringVariables[IsDragonflyStartMenuShortcutVariable]);
                }
                catch (Exception checkEx)
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, checkEx.Message);
                }
                if (!Engine.StringVariables.Contains(IsDragonflyStartMenuShortcutVariable) ||
                    string.IsNullOrEmpty(Engine.StringVariables[IsDragonflyStartMenuShortcutVariable]))
                {
                    Engine.StringVariables[IsDragonflyStartMenuShortcutVariable] = "TRUE";
                }
                return Engine.StringVariables[IsDragonflyStartMenuShortcutVariable];
            }
            set
            {
                this.Engine.StringVariables[IsDragonflyStartMenuShortcutVariable] = value;
            }
        }

        /// <summary>
        /// Falls back to "postgres" when the variable is unset or empty, and stores that default in
        /// the engine during the read.
        /// </summary>
        public string WynDBUserName
        {
            get
            {
                DortaLioApplication.AddLog(LogLevel.Verbose, "Enter:Model.get_WynDBUserName");
                try
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, "check:Model.get_WynDBUserName:"
                        + Engine.StringVariables[WynDBUserNameVariable]);
                }
                catch (Exception checkEx)
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, checkEx.Message);
                }
                if (!Engine.StringVariables.Contains(WynDBUserNameVariable) ||
                    string.IsNullOrEmpty(Engine.StringVariables[WynDBUserNameVariable]))
                {
                    Engine.StringVariables[WynDBUserNameVariable] = "postgres";
                }
                return Engine.StringVariables[WynDBUserNameVariable];
            }
            set
            {
                this.Engine.StringVariables[WynDBUserNameVariable] = value;
            }
        }

        /// <summary>
        /// Engine-backed string with a built-in default that the getter stores in the engine when
        /// the variable is unset or empty.
        /// </summary>
        public string WynDBPassword
        {
            get
            {
                DortaLioApplication.AddLog(LogLevel.Verbose, "Enter:Model.get_WynDBPassword");
                try
                {
                    // Only whether a value exists is logged: empty stays empty and any content is
                    // shown as asterisks, so this log line does not carry the password text.
                    DortaLioApplication.AddLog(LogLevel.Verbose, "check:Model.get_WynDBPassword:"
                        + (string.IsNullOrEmpty(Engine.StringVariables[WynDBPasswordVariable]) ? string.Empty : "******"));
                }
                catch (Exception checkEx)
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, checkEx.Message);
                }
                if (!Engine.StringVariables.Contains(WynDBPasswordVariable) ||
                    string.IsNullOrEmpty(Engine.StringVariables[WynDBPasswordVariable]))
                {
                    Engine.StringVariables[WynDBPasswordVariable] = "xA123456";
                }
                return Engine.StringVariables[WynDBPasswordVariable];
            }
            set
            {
                this.Engine.StringVariables[WynDBPasswordVariable] = value;
            }
        }

        /// <summary>
        /// Stored and returned as a string, not a number; the default "5444" is written when unset
        /// or empty, and nothing here checks that a set value is numeric.
        /// </summary>
        public string WynDBPort
        {
            get
            {
                DortaLioApplication.AddLog(LogLevel.Verbose, "Enter:Model.get_WynDBPort");
                try
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, "check:Model.get_WynDBPort:"
                        + Engine.StringVariables[WynDBPortVariable]);
                }
                catch (Exception checkEx)
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, checkEx.Message);
                }
                if (!Engine.StringVariables.Contains(WynDBPortVariable) ||
                    string.IsNullOrEmpty(Engine.StringVariables[WynDBPortVariable]))
                {
                    Engine.StringVariables[WynDBPortVariable] = "5444";
                }
                return Engine.StringVariables[WynDBPortVariable];
            }
            set
            {
                this.Engine.StringVariables[WynDBPortVariable] = value;
            }
        }

        /// <summary>
        /// Its default is lowercase "false", unlike the uppercase values the shortcut properties
        /// use, and the getter does not change the case of a value that was set.
        /// </summary>
        public string RemoveWynDBData
        {
            get
            {
                DortaLioApplication.AddLog(LogLevel.Verbose, "Enter:Model.get_RemoveWynDBData");
                try
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, "check:Model.get_RemoveWynDBData:"
                        + Engine.StringVariables[RemoveWynDBDataVariable]);
                }
                catch (Exception checkEx)
                {
                    DortaLioApplication.AddLog(LogLevel.Verbose, checkEx.Message);
                }
                if (!Engine.StringVariables.Contains(RemoveWynDBDataVariable) ||
                    string.IsNullOrEmpty(Engine.StringVariables[RemoveWynDBDataVariable]))
                {
                    Engine.StringVariables[RemoveWynDBDataVariable] = "false";
                }
                return Engine.StringVariables[RemoveWynDBDataVariable];
            }
            set
            {
                this.Engine.StringVariables[RemoveWynDBDataVariable] = value;
            }
        }


        /// <summary>
        /// Creates a web request with a standard UserAgent header.
        /// </summary>
        /// <param name="uri">The URI to request.</param>
        /// <returns>HttpWebRequest used to download data.</returns>
        public HttpWebRequest CreateWebRequest(string uri)
        {
            // WebRequest.Create picks the request type from the URI scheme, so the cast succeeds
            // for http or https URIs and throws for schemes that produce other request types.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.UserAgent = "DortaLioApplication" + Version.ToString();
            return request;
        }

        /// <summary>
        /// Plain in-memory setting; the constructor starts it at true, and the setter's change
        /// check only skips an assignment of the same value and raises no notification.
        /// </summary>
        public bool IsHttpUrl
        {
            get
            {
                return _isHttpUrl;
            }
            set
            {
                if (_isHttpUrl != value)
                {
                    _isHttpUrl = value;
                }
            }
        }

        /// <summary>
        /// Nullable so a caller can hold no port at all; the constructor starts it at 80.
        /// </summary>
        public int? PortNumber
        {
            get
            {
                return _portNumber;
            }
            set
            {
                if (_portNumber != value)
                {
                    _portNumber = value;
                }
            }
        }

        /// <summary>
        /// Held only in memory with no default, so it stays null until a caller sets it.
        /// </summary>
        public string OrganizationName
        {
            get
            {
                return _organizationName;
            }
            set
            {
                if (_organizationName != value)
                {
                    _organizationName = value;
                }
            }
        }

        public string AdminEmail
        {
            get
            {
                return _adminEmail;
            }
            set
            {
                if (_adminEmail != value)
                {
                    _adminEmail = value;
                }
            }
        }

        /// <summary>
        /// SecureString setters compare by reference, so a new instance with the same characters
        /// still replaces the stored one; the instance is kept as given and nothing here disposes
        /// it.
        /// </summary>
        public SecureString EmailPassword
        {
            get
            {
                return _emailPassword;
            }
            set
            {
                if (_emailPassword != value)
                {
                    _emailPassword = value;
                }
            }
        }

        /// <summary>
        /// Starts as Environment.MachineName, so the default server is the local computer.
        /// </summary>
        public string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                if (_serverName != value)
                {
                    _serverName = value;
                }
            }
        }

        /// <summary>
        /// Starts as the fixed name set in the constructor until a caller replaces it.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                return _databaseName;
            }
            set
            {
                if (_databaseName != value)
                {
                    _databaseName = value;
                }
            }
        }

        /// <summary>
        /// Starts as "sa" from the constructor.
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                }
            }
        }

        public SecureString Password
        {
            get
            {
                return _password;
            }
            set
            {
                if (_password != value)
                {
                    _password = value;
                }
            }
        }

        /// <summary>
        /// Held separately from EmailPassword; this class does not compare the two values.
        /// </summary>
        public SecureString ConFirmEmailPassword
        {
            get
            {
                return _confirmEmailPassword;
            }
            set
            {
                if (_confirmEmailPassword != value)
                {
                    _confirmEmailPassword = value;
                }
            }
        }

        /// <summary>
        /// Defaults to true from the constructor.
        /// </summary>
        public bool IsSQLServerAuthenticationType
        {
            get
            {
                return _isSQLServerAuthenticationType;
            }
            set
            {
                if (_isSQLServerAuthenticationType != value)
                {
                    _isSQLServerAuthenticationType = value;
                }
            }
        }

    }
}
