/*
 * Gathers the fixed values an installer bootstrapper reads: branding text, window and image
 * colors, prerequisite flags, the default install folder, links, and the status, prompt and error
 * strings shown to the user. Nothing here has behavior or changing state. The two colors are
 * read-only static properties over private fields, and everything else is a compile-time constant
 * that callers read by name.
 */
namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// Because most members are const, their values are copied into each referencing assembly at
    /// compile time, so changing one takes effect only after those assemblies are rebuilt.
    /// </summary>
    public static class Settings
    {
        public const string COPYRIGHT2 = "Copyright (C) 2014-2023 GrapeCity inc.";
        public const string PRODUCT_NAME = "Wyn Enterprise";
        /// <summary>
        /// Color is a struct, so this returns a copy; a caller that alters the returned value does
        /// not change what later callers receive.
        /// </summary>
        public static System.Windows.Media.Color BackColor
        {
            get
            {
                return Settings._BackColor;
            }
        }
        public static System.Windows.Media.Color ImageColor
        {
            get
            {
                return Settings._ImageColor;
            }
        }
        /// <summary>
        /// Static initializers run before any member of the class is first used, so the properties
        /// above never see an unset color even though they are declared first. Both colors have
        /// alpha 255, so they are fully opaque.
        /// </summary>
        private static System.Windows.Media.Color _BackColor = System.Windows.Media.Color.FromArgb(255, 220, 220, 220);

        private static System.Windows.Media.Color _ImageColor = System.Windows.Media.Color.FromArgb(255, 103, 44, 44);

        /// <summary>
        /// COLOR_R, COLOR_G and COLOR_B repeat the red, green and blue channels of _ImageColor
        /// (103, 44, 44) as plain integers. Nothing links the two, so a change to one must be
        /// copied to the other by hand.
        /// </summary>
        public const int COLOR_R = 103;

        public const int COLOR_G = 44;

        public const int COLOR_B = 44;

        public const bool FW4REQUIRED = false;

        public const int FW35REQUIREDSPVER = 1;

        /// <summary>
        /// These two flags hold the text "TRUE" rather than bool values.
        /// </summary>
        public const string ISDRAGONFLY_DESKTOPSHORTCUT = "TRUE";

        public const string ISDRAGONFLY_STARTMENUSHORTCUT = "TRUE";

        public const string DEFAULT_INSTALL_DIR = "Wyn Enterprise";

        public const string COPYRIGHT1 = "Wyn Enterprise";

        public const string PORTALURL = "http://localhost:51980";

        public const string INSTALLSUPPORTURL = "https://www.installer-support.example/solutions/wyn/installfailed";

        /// <summary>
        /// Unlike the other messages, this one is written in Japanese rather than English.
        /// </summary>
        public const string CON_Message28 = ".NET Framework 4 以降が見つかりません。\r\n本製品のセットアップを実行するには、.NET Framework 4 以降がインストールされている必要があります。";

        public const string CON_SureCancel = "Do you want to Cancel?";

        public const string CON_InstallProgram = "Installer";

        public const string CON_Install = "Install";

        public const string CON_Repair = "Repair";

        public const string CON_Uninstall = "Uninstall";

        public const string CON_Setting = "Setting";

        public const string CON_Message1 = "Initializing...";

        public const string CON_Message2 = "Installed";

        public const string CON_Message3 = "New version has been installed.";

        public const string CON_Message4 = "Not installed";

        public const string CON_Message5 = "Installing...";

        public const string CON_Message6 = "Repairing...";

        public const string CON_Message7 = "Uninstalling...";

        /// <summary>
        /// Message8, Message12 and Message17 have identical text but are separate constants, so
        /// editing one leaves the other two unchanged.
        /// </summary>
        public const string CON_Message8 = "Unexpected action status";

        public const string CON_Message9 = "Installed normally";

        public const string CON_Message10 = "Repaired correctly";

        public const string CON_Message11 = "Uninstalled normally";

        public const string CON_Message12 = "Unexpected action status";

        public const string CON_Message13 = "Canceled";

        public const string CON_Message14 = "Failed to install";

        public const string CON_Message15 = "Failed to repair";

        public const string CON_Message16 = "Failed to uninstall";

        public const string CON_Message17 = "Unexpected action status";

        public const string CON_Message18 = "Unexpected failure";

        public const string CON_Message19 = "Unavailable view model status";

        /// <summary>
        /// Message21 and Message22 are the two halves of one sentence around a folder name. With a
        /// folder named Apps, Message21 + "Apps" + Message22 reads "Create product folder 'Apps' in
        /// the specified folder and install to it."
        /// </summary>
        public const string CON_Message21 = "Create product folder '";

        public const string CON_Message22 = "' in the specified folder and install to it.";

        public const string CON_Message26 = "You need administrator privileges to set up this product.";

        /// <summary>
        /// Both {0} marks are composite-format placeholders. Formatting this string with
        /// FW35REQUIREDSPVER, which is 1, fills both of them and yields text naming SP1.
        /// </summary>
        public const string CON_Message27 = "Couldn't find .NET Framework 3.5 SP{0} or later. \r\n.NET Framework 3.5 SP{0} or later is necessary to set up this product.";

        public const string CON_Message30 = "It's a x64 platform installer, please run it under a x64 OS.";

        public const string CON_Message23 = "Initializing. Please wait.";

        public const string CON_Message25 = "You will need to restart the computer to finish the installation. Save and close all opened files and click [OK] to restart. ";

        public const string CON_Message24 = ".NET Framework 4.6.1 is failed to install, please install .NET Framework 4.6.1 manually.";

        public const string CON_Message31 = "Antivirus is running, it may block the installer, please close it first.";

        public const string CON_Message31_2 = "";

        public const string CON_Message32 = "Sorry, your current OS is not supported, Windows 7 SP1 is the minimum.";

        public const string CON_ExitButton_Text = "Exit";

        public const string CON_ContinueButton_Text = "Continue";

        public const string CON_HelpButton_Text = "View Online Installation Help";

        public const string CON_HelpButton_Text_2 = "View product operating environment requirements";

        public const string CON_Message_Error_5 = "Installer might be blocked by antivirus, please close antivirus and retry.";

        public const string CON_Message_Error_643 = "Failed to initialize Wyn database, please delete the folder C:\\ProgramData\\Wyn Enterprise\\pgsql and try again.";

        public const string CON_Message_Error_643_Uninstall = "Uninstall failed, please try again later.";

        public const string CON_Message_Error_13EC = "Failed to install .Net Framewor 4.6, please install ..Net Framework 4.6 manually.";

        public const string CON_Message_Error_17 = "Failed to install 'Visual C++ Redistributable for Visual Studio 2015', please install it manually.";

        public const string CON_Message_Error_80240017 = "Failed to install 'KB2999226', please install it manually.";

        public const string CON_Message_Error_80072EFD = "The network speed is too slow, please try again later.";

        public const string CON_Message_Error_80070666 = "A higher version Visual C++ is installed, and it cannot be detected, please uninstall it and retry.";

        public const string CON_Message_Error_80072EE7 = "Fail to download dependent programs, please confirm DNS server address right.";

        /// <summary>
        /// The text ends with "Error code: " so a code can be appended directly. For example,
        /// adding "42" gives "...try again later. Error code: 42".
        /// </summary>
        public const string CON_Message_Error_Unknown = "Unknown error, please try again later. Error code: ";

        public const string CON_Message_Error_NoNet = "No Internet access.";

        /// <summary>
        /// The three ERROR_Email values hold a sender address, a recipient address and a subject
        /// line for a failure report.
        /// </summary>
        public const string ERROR_Email_From = "wyn.installer@mail.example";

        public const string ERROR_Email_Address = "wyn.experts@mail.example";

        public const string ERROR_Email_Subject = "Failed to install Wyn Enterprise";

        /// <summary>
        /// Each Execute_Package_ string is a progress caption naming one prerequisite package being
        /// installed.
        /// </summary>
        public const string Execute_Package_Netfx = "Installing .net framework";

        public const string Execute_Package_Netcore64 = "Installing .net core";

        public const string Execute_Package_KB2999226 = "Installing KB2999226";

        public const string Execute_Package_KB2533623 = "Installing KB2533623";

        public const string Execute_Package_vc = "Installing VC++ runtime";

        public const string Detect_Package_Message = "Higher version is aleardy installed, please uninstall it at first.";

        public const string Validation_Email_Error = "Please input correct email address";
    }
}
