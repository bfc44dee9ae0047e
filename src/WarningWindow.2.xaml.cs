using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace GrapeCity.Bootstrapper
{
	public partial class WarningWindow : Window, INotifyPropertyChanged
	{
		private ICommand _ExitCommand;

		private ICommand _ContinueCommand;

		private ICommand _HelpCommand;

		private bool _ContinueButtonEnabled;

		private bool _showContinue = true;

		private string _warningMessage1 = string.Empty;

		private string _warningMessage2 = string.Empty;

		public WarningWindow(bool showContinue = true, string warningMessage = "", bool showNewPanel = false)
		{
			// Culture must be set before InitializeComponent. The x:Static resource bindings read
			// Resources with a null Culture, which falls back to the thread's CurrentUICulture, so
			// moving this later loads strings in another language.
			CultureInfo cultureInfo = new CultureInfo("zh-CN");
			Thread.CurrentThread.CurrentUICulture = cultureInfo;
			Thread.CurrentThread.CurrentCulture = cultureInfo;
			this.InitializeComponent();
			base.DataContext = this;
			this._showContinue = showContinue;
			this._warningMessage1 = warningMessage;
			if (showContinue)
			{
				this.continueButton.Visibility = Visibility.Visible;
				this.readyImage.Source = new BitmapImage(new Uri("pack://application:,,,/GrapeCity.Bootstrapper;component/Resources/warning.png", UriKind.RelativeOrAbsolute));
			}
			else
			{
				this.continueButton.Visibility = Visibility.Hidden;
			}
			if (showNewPanel)
			{
				this.newPanel.Visibility = Visibility.Visible;
				this.classicPanel.Visibility = Visibility.Hidden;
				// The requirement checks run only for the new panel; the classic panel shows just
				// the two messages.
				this.UpdateStates();
				return;
			}
			this.newPanel.Visibility = Visibility.Hidden;
			this.classicPanel.Visibility = Visibility.Visible;
		}

		private void UpdateStates()
		{
			if (Util.SupportedRAM())
			{
				this.memory_warning.Visibility = Visibility.Hidden;
				this.memory_passed.Visibility = Visibility.Visible;
				this.memory_suggestion.Visibility = Visibility.Hidden;
			}
			else
			{
				this.memory_warning.Visibility = Visibility.Visible;
				this.memory_passed.Visibility = Visibility.Hidden;
				this.memory_suggestion.Visibility = Visibility.Visible;
			}
			if (Util.SupportedCPU())
			{
				this.cpu_warning.Visibility = Visibility.Hidden;
				this.cpu_passed.Visibility = Visibility.Visible;
				this.cpu_suggestion.Visibility = Visibility.Hidden;
			}
			else
			{
				this.cpu_warning.Visibility = Visibility.Visible;
				this.cpu_passed.Visibility = Visibility.Hidden;
				this.cpu_suggestion.Visibility = Visibility.Visible;
			}
			if (Util.SupportedOSPlatform())
			{
				this.platform_failed.Visibility = Visibility.Hidden;
				this.platform_passed.Visibility = Visibility.Visible;
				this.platform_suggestion.Visibility = Visibility.Hidden;
			}
			else
			{
				this.platform_failed.Visibility = Visibility.Visible;
				this.platform_passed.Visibility = Visibility.Hidden;
				this.platform_suggestion.Visibility = Visibility.Visible;
			}
			if (Util.SupportedOSVersion())
			{
				// A supported but not recommended version gets the warning mark plus advice. An
				// unsupported version gets the failed mark.
				if (Util.NotRecommendedOS())
				{
					this.version_failed.Visibility = Visibility.Hidden;
					this.version_passed.Visibility = Visibility.Hidden;
					this.version_warning.Visibility = Visibility.Visible;
					this.version_suggestion.Visibility = Visibility.Visible;
				}
				else
				{
					this.version_failed.Visibility = Visibility.Hidden;
					this.version_passed.Visibility = Visibility.Visible;
					this.version_warning.Visibility = Visibility.Hidden;
					this.version_suggestion.Visibility = Visibility.Hidden;
				}
			}
			else
			{
				this.version_failed.Visibility = Visibility.Visible;
				this.version_passed.Visibility = Visibility.Hidden;
				this.version_warning.Visibility = Visibility.Hidden;
				this.version_suggestion.Visibility = Visibility.Visible;
			}
			if (Util.IsHomeEdition())
			{
				this.edition_failed.Visibility = Visibility.Visible;
				this.edition_passed.Visibility = Visibility.Hidden;
				this.edition_suggestion.Visibility = Visibility.Visible;
			}
			else
			{
				this.edition_failed.Visibility = Visibility.Hidden;
				this.edition_passed.Visibility = Visibility.Visible;
				this.edition_suggestion.Visibility = Visibility.Hidden;
			}
			// With no antivirus running, the whole row and its borders are hidden rather than
			// shown as passed.
			if (Util.IsAntivirusRunning())
			{
				this.antivirus_col_border.Visibility = Visibility.Visible;
				this.antivirus_row_border.Visibility = Visibility.Visible;
				this.antivirus_warning.Visibility = Visibility.Visible;
				this.antivirus_result.Visibility = Visibility.Visible;
				this.antivirus_suggestion.Visibility = Visibility.Visible;
				return;
			}
			this.antivirus_col_border.Visibility = Visibility.Hidden;
			this.antivirus_row_border.Visibility = Visibility.Hidden;
			this.antivirus_warning.Visibility = Visibility.Hidden;
			this.antivirus_result.Visibility = Visibility.Hidden;
			this.antivirus_suggestion.Visibility = Visibility.Hidden;
		}

		public ICommand ExitCommand
		{
			get
			{
				Action<object> execute = delegate(object para)
				{
					// Setting DialogResult is only valid when the window was opened with
					// ShowDialog; otherwise it throws.
					base.DialogResult = new bool?(false);
					base.Close();
				};
				// Each read builds a new command, so bindings get whichever instance they read
				// last.
				this._ExitCommand = new CommandBase(execute, (object param) => true);
				return this._ExitCommand;
			}
		}

		public ICommand ContinueCommand
		{
			get
			{
				Action<object> execute = delegate(object para)
				{
					// While antivirus is running, Continue leaves the dialog open. CanExecute is
					// always true, so this check is the gate; the timer only mirrors it on the
					// button.
					if (!Util.IsAntivirusRunning())
					{
						base.DialogResult = new bool?(true);
						base.Close();
					}
				};
				this._ContinueCommand = new CommandBase(execute, (object param) => true);
				return this._ContinueCommand;
			}
		}

		public ICommand HelpCommand
		{
			get
			{
				Action<object> execute = delegate(object para)
				{
					// The help page shown depends on whether Continue is offered.
					Process.Start(new ProcessStartInfo(this._showContinue ? "http://help.example/pages/viewpage.action?pageId=27263182" : "http://help.example/pages/viewpage.action?pageId=23592981"));
				};
				this._HelpCommand = new CommandBase(execute, (object param) => true);
				return this._HelpCommand;
			}
		}

		public string WarningMessage1
		{
			get
			{
				// Null or empty, including an empty value from the setter, falls back to the
				// default text on the next read.
				if (string.IsNullOrEmpty(this._warningMessage1))
				{
					this._warningMessage1 = "您的电脑未达到软件最低运行要求，请更换电脑安装。";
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
					// Stays empty when Continue is hidden, which collapses the second line through
					// WarningMessage2Visibility.
					this._warningMessage2 = (this._showContinue ? "请先退出防病毒软件，然后点击“继续安装”按钮" : string.Empty);
				}
				return this._warningMessage2;
			}
			set
			{
				this._warningMessage2 = value;
			}
		}

		public Visibility WarningMessage2Visibility
		{
			get
			{
				if (!string.IsNullOrEmpty(this.WarningMessage2))
				{
					return Visibility.Visible;
				}
				return Visibility.Collapsed;
			}
		}

		public string HelpButtonText
		{
			get
			{
				if (!this._showContinue)
				{
					return "查看产品运行环境要求";
				}
				return "查看在线安装帮助";
			}
		}

		public string ExitButtonText
		{
			get
			{
				return "稍后安装";
			}
		}

		public string ContinueButtonText
		{
			get
			{
				return "继续安装";
			}
		}

		public bool ContinueButtonEnabled
		{
			get
			{
				return this._ContinueButtonEnabled;
			}
			set
			{
				// The event is raised only on an actual change, avoiding redundant binding
				// updates.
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
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		private void SetupTimer()
		{
			DispatcherTimer dispatcherTimer = new DispatcherTimer();
			dispatcherTimer.Tick += this.dispatcherTimer_Tick;
			dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
			dispatcherTimer.Start();
		}

		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			// Polled once a second so the button follows the user closing or starting antivirus
			// without reopening the dialog. InvalidateRequerySuggested makes command-bound
			// controls query CanExecute again.
			this.continueButton.IsEnabled = !Util.IsAntivirusRunning();
			CommandManager.InvalidateRequerySuggested();
		}

		private void Background_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// A press inside a text box's inner view is left alone so text can still be selected;
			// every other left press drags the borderless window.
			if (e.OriginalSource != null && e.OriginalSource.ToString().Equals("System.Windows.Controls.TextBoxView"))
			{
				return;
			}
			base.DragMove();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.SetupTimer();
		}
	}
}
