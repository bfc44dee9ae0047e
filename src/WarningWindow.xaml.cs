/*
 * Shows a modal warning dialog that closes with a false DialogResult when the user exits, or a
 * true one when the user continues. The constructor sets the dialog's mode, message and optional
 * checklist panel; UpdateStates then runs host checks once to switch each row's indicators. The
 * window is its own DataContext, so the XAML reads the texts, commands and visibility from the
 * properties below. After loading, a one-second timer keeps re-checking for running antivirus,
 * enables or disables the continue button, and the continue command itself also refuses to close
 * while antivirus is running.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;


namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// WarningWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WarningWindow : Window, INotifyPropertyChanged
    {
        private ICommand _ExitCommand;
        private ICommand _ContinueCommand;
        private ICommand _HelpCommand;
        private string _warningMessage1 = string.Empty;
        private string _warningMessage2 = string.Empty;
        private bool _ContinueButtonEnabled;
        private bool _showContinue = true;

        /// <summary>
        /// showContinue selects the mode: with Continue it shows the warning image and one help
        /// link, without it the button is hidden and the other help link and button text apply. An
        /// empty warningMessage falls back to WarningMessage1's default text.
        /// </summary>
        public WarningWindow(bool showContinue = true, string warningMessage = "", bool showNewPanel = false)
        {
            // Must run before the named elements below are touched, since InitializeComponent is
            // what creates them from the XAML.
            InitializeComponent();

            // Lets bindings in the XAML resolve against this window's own properties and commands.
            DataContext = this;

            _showContinue = showContinue;
            _warningMessage1 = warningMessage;

            if (showContinue)
            {
                continueButton.Visibility = Visibility.Visible;
                this.readyImage.Source = new BitmapImage(new Uri("pack://application:,,,/GrapeCity.Bootstrapper;component/Resources/warning.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the button's layout space, so the other buttons
                // don't shift.
                continueButton.Visibility = Visibility.Hidden;
            }

            if (showNewPanel)
            {
                newPanel.Visibility = Visibility.Visible;
                // The host checks only run when the panel is shown, so a dialog without the panel
                // never calls them.
                UpdateStates();
            }
            else
            {
                newPanel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Each row has pass and fail indicators plus a suggestion; for each check exactly one of
        /// pass or fail is visible, and the suggestion shows whenever the check is not passed.
        /// </summary>
        private void UpdateStates()
        {
            if (Util.SupportedRAM())
            {
                memory_warning.Visibility = Visibility.Hidden;
                memory_passed.Visibility = Visibility.Visible;
                memory_suggestion.Visibility = Visibility.Hidden;
            }
            else
            {
                memory_warning.Visibility = Visibility.Visible;
                memory_passed.Visibility = Visibility.Hidden;
                memory_suggestion.Visibility = Visibility.Visible;
            }
            if (Util.SupportedCPU())
            {
                cpu_warning.Visibility = Visibility.Hidden;
                cpu_passed.Visibility = Visibility.Visible;
                cpu_suggestion.Visibility = Visibility.Hidden;
            }
            else
            {
                cpu_warning.Visibility = Visibility.Visible;
                cpu_passed.Visibility = Visibility.Hidden;
                cpu_suggestion.Visibility = Visibility.Visible;
            }
            if (Util.SupportedOSPlatform())
            {
                platform_failed.Visibility = Visibility.Hidden;
                platform_passed.Visibility = Visibility.Visible;
                platform_suggestion.Visibility = Visibility.Hidden;
            }
            else
            {
                platform_failed.Visibility = Visibility.Visible;
                platform_passed.Visibility = Visibility.Hidden;
                platform_suggestion.Visibility = Visibility.Visible;
            }

            // The version row has three states. For example, a supported version that
            // NotRecommendedOS flags shows the warning and the suggestion, not pass or fail.
            if (Util.SupportedOSVersion())
            {
                if (Util.NotRecommendedOS())
                {
                    version_failed.Visibility = Visibility.Hidden;
                    version_passed.Visibility = Visibility.Hidden;
                    version_warning.Visibility = Visibility.Visible;
                    version_suggestion.Visibility = Visibility.Visible;
                }
                else
                {
                    version_failed.Visibility = Visibility.Hidden;
                    version_passed.Visibility = Visibility.Visible;
                    version_warning.Visibility = Visibility.Hidden;
                    version_suggestion.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                version_failed.Visibility = Visibility.Visible;
                version_passed.Visibility = Visibility.Hidden;
                version_warning.Visibility = Visibility.Hidden;
                version_suggestion.Visibility = Visibility.Visible;
            }

            // This check is inverted: a true result means the edition row fails.
            if (Util.IsHomeEdition())
            {
                edition_failed.Visibility = Visibility.Visible;
                edition_passed.Visibility = Visibility.Hidden;
                edition_suggestion.Visibility = Visibility.Visible;
            }
            else
            {
                edition_failed.Visibility = Visibility.Hidden;
                edition_passed.Visibility = Visibility.Visible;
                edition_suggestion.Visibility = Visibility.Hidden;
            }

            // When no antivirus is found the whole row, borders included, is hidden instead of
            // showing a pass indicator.
            if (Util.IsAntivirusRunning())
            {
                antivirus_col_border.Visibility = Visibility.Visible;
                antivirus_row_border.Visibility = Visibility.Visible;
                antivirus_warning.Visibility = Visibility.Visible;
                antivirus_result.Visibility = Visibility.Visible;
                antivirus_suggestion.Visibility = Visibility.Visible;
            }
            else
            {
                antivirus_col_border.Visibility = Visibility.Hidden;
                antivirus_row_border.Visibility = Visibility.Hidden;
                antivirus_warning.Visibility = Visibility.Hidden;
                antivirus_result.Visibility = Visibility.Hidden;
                antivirus_suggestion.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Each read of the property builds a new command object; its can-execute delegate always
        /// returns true.
        /// </summary>
        public ICommand ExitCommand
        {
            get
            {
                _ExitCommand = new CommandBase((para) =>
                {
                    // Setting DialogResult to false is what ShowDialog returns to the caller.
                    this.DialogResult = false;
                    this.Close();
                }, (param) => true);
                return _ExitCommand;
            }
        }

        public ICommand ContinueCommand
        {
            get
            {
                _ContinueCommand = new CommandBase((para) =>
                {
                    // While antivirus is running this does nothing and the dialog stays open,
                    // matching the timer that disables the button.
                    if (!Util.IsAntivirusRunning()) { 
                        this.DialogResult = true;
                        this.Close();
                    }
                }, (param) => true);
                return _ContinueCommand;
            }
        }

        public ICommand HelpCommand
        {
            get
            {
                _HelpCommand = new CommandBase((para) =>
                {
                    // The help page chosen follows the same _showContinue flag as HelpButtonText.
                    // The started process is not kept or waited on.
                    ProcessStartInfo startInfo = new ProcessStartInfo(_showContinue ? "http://help.example/pages/viewpage.action?pageId=27263182" : "http://help.example/pages/viewpage.action?pageId=23592981");
                    Process process = Process.Start(startInfo);
                }, (param) => true);
                return _HelpCommand;
            }
        }

        /// <summary>
        /// The getter writes the default into the field, so later reads return it as well.
        /// </summary>
        public string WarningMessage1
        {
            get
            {
                if (string.IsNullOrEmpty(this._warningMessage1))
                {
                    this._warningMessage1 = "Sorry, your current OS is not supported, Windows 7 SP1 is the minimum.";
                }
                return this._warningMessage1;
            }
            set
            {
                this._warningMessage1 = value;
            }
        }

        public string WarningMessage2
        {
            get
            {
                if (string.IsNullOrEmpty(this._warningMessage2))
                {
                    this._warningMessage2 = this._showContinue ? "" : string.Empty;
                }
                return this._warningMessage2;
            }
            set
            {
                this._warningMessage2 = value;
            }
        }
        /// <summary>
        /// Collapsed removes the element from layout when there is no second message.
        /// </summary>
        public Visibility WarningMessage2Visibility
        {
            get
            {
                if (!string.IsNullOrEmpty(this.WarningMessage2))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Text matches the link opened by HelpCommand for the same mode.
        /// </summary>
        public string HelpButtonText
        {
            get
            {
                if (this._showContinue)
                {
                    return "View Online Installation Help";
                }
                else
                {
                    return "View product operating environment requirements";
                }
            }
        }
        public string ExitButtonText
        {
            get
            {
                return "Exit";
            }
        }
        public string ContinueButtonText
        {
            get
            {
                return "Continue";
            }
        }
        /// <summary>
        /// Notifies only when the value actually changes, so assigning the same value twice raises
        /// no event.
        /// </summary>
        public bool ContinueButtonEnabled
        {
            get { return _ContinueButtonEnabled; }
            set
            {
                if (this._ContinueButtonEnabled != value)
                {
                    this._ContinueButtonEnabled = value;
                    this.OnPropertyChanged("ContinueButtonEnabled");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Guards against raising the event when no binding has subscribed.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// DispatcherTimer ticks on the UI thread, so the handler can touch the button directly.
        /// The timer is started with no stored reference.
        /// </summary>
        private void SetupTimer()
        {
            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Start();
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Re-checks every second: the button re-enables as soon as antivirus stops, and
            // disables again if it starts.
            this.continueButton.IsEnabled = !Util.IsAntivirusRunning();
            // Asks WPF to re-query CanExecute on the commands.
            CommandManager.InvalidateRequerySuggested();
        }
        private void Background_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click inside a text box's inner view is left alone so text can still be selected.
            // The test compares the source's type name as a string, and any other click on the
            // background drags the window.
            if (e.OriginalSource != null && e.OriginalSource.ToString().Equals("System.Windows.Controls.TextBoxView")) {
                return;
            }

            DragMove();
        }

        /// <summary>
        /// The timer starts only once the window has loaded, so it never ticks against controls
        /// that are not yet shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetupTimer();
        }
    }
}
