namespace GrapeCity.Bootstrapper
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;
    using System.Windows.Resources;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    public class View : Window, IComponentConnector
    {
        private ViewTypeEnum _NewViewType;
        private Storyboard _SlideIn;
        private Thickness _SlideInThickness;
        private Storyboard _SlideOut;
        private Thickness _SlideOutThickness;
        internal Image ServerInstallLogo;
        internal ContentPresenter PART_Content;
        private bool _contentLoaded;
        public static readonly DependencyProperty SlideInThicknessProperty = DependencyProperty.Register("SlideInThickness", typeof(Thickness), typeof(View));
        public static readonly DependencyProperty SlideOutThicknessProperty = DependencyProperty.Register("SlideOutThickness", typeof(Thickness), typeof(View));
        public static readonly ListDictionary ViewDic = new ListDictionary();

        public View()
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:View.ctor");
            try
            {
                this.DataContext = GCBootstrapperApplication.ViewModel;
                if (null != GCBootstrapperApplication.Model.Engine)
                {
                    this.Loaded += (sender, e) =>
                    {

                        GCBootstrapperApplication.Model.Engine.CloseSplashScreen();
                    };
                }
                Closed += (sender, e) => { Dispatcher.InvokeShutdown(); };

                this.InitializeComponent();
                this.InitStoryboard();

                Title = "活字格设计器";

                if (GCBootstrapperApplication.ViewModel.State == InstallStateEnum.DetectedPresent)
                {
                    this.ShowView(ViewTypeEnum.Maintenance);
                }
                else
                {
                    this.ShowView(ViewTypeEnum.Install);
                }
                GCBootstrapperApplication.ViewModel.ViewChange += this.ViewModel_ViewChange;
            }
            catch (Exception ex)
            {
                GCBootstrapperApplication.AddLog(LogLevel.Error, "Error:View.ctor:" + ex.Message);
            }
        }

        public Thickness SlideInThickness
        {
            get { return (Thickness)GetValue(SlideInThicknessProperty); }
            set { SetValue(SlideInThicknessProperty, value); }
        }

        public Thickness SlideOutThickness
        {
            get { return (Thickness)GetValue(SlideOutThicknessProperty); }
            set { SetValue(SlideOutThicknessProperty, value); }
        }

        UserControl GetView(ViewTypeEnum view)
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:View.GetView():" + view.ToString());
            UserControl userControl = null;
            if (!ViewDic.Contains(view))
            {
                switch (view)
                {
                    case ViewTypeEnum.Install:
                        userControl = new InstallView();
                        break;
                    case ViewTypeEnum.InstallVersionSelect:
                        userControl = new InstallVersionView();
                        break;
                    case ViewTypeEnum.Maintenance:
                        userControl = new MaintenanceView();
                        break;
                    case ViewTypeEnum.Progress:
                        userControl = new ProgressView();
                        break;
                    case ViewTypeEnum.Finish:
                        userControl = new Finish();
                        break;
                    case ViewTypeEnum.Abort:
                        userControl = new Abort();
                        break;
                }
                userControl.DataContext = GCBootstrapperApplication.ViewModel;
                ViewDic.Add(view, userControl);
            }
            else
            {
                userControl = (UserControl)ViewDic[view];
            }
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Result:View.GetView():" + (userControl != null ? userControl.Name : "null"));
            return userControl;
        }

        void InitStoryboard()
        {
            _SlideIn = new Storyboard();
            ThicknessAnimation _SlideInAnimation = new ThicknessAnimation();
            _SlideInAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 500));

            _SlideInThickness = new Thickness(500, 0, -500, 0);
            _SlideInAnimation.From = _SlideInThickness;
            _SlideInAnimation.To = new Thickness(0);
            _SlideInAnimation.DecelerationRatio = 0.8;

            Storyboard.SetTargetProperty(_SlideInAnimation, new PropertyPath("Margin"));
            _SlideIn.Children.Add(_SlideInAnimation);


            _SlideOut = new Storyboard();
            ThicknessAnimation _SlideOutAnimation = new ThicknessAnimation();
            _SlideOutAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 400));

            _SlideOutAnimation.From = new Thickness(0);
            _SlideOutThickness = new Thickness(-500, 0, 500, 0);
            _SlideOutAnimation.To = _SlideOutThickness;
            _SlideOutAnimation.DecelerationRatio = 1;
            Storyboard.SetTargetProperty(_SlideOutAnimation, new PropertyPath("Margin"));
            _SlideOut.Completed += SlideOut_Completed;
            _SlideOut.Children.Add(_SlideOutAnimation);
        }

        private void ShowView(ViewTypeEnum view)
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:View.ShowView():" + view.ToString());

            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "check:View.ShowView():GetOldView");
            UserControl _OldView = PART_Content.GetValue(ContentPresenter.ContentProperty) as UserControl;

            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "check:View.ShowView():GetNewView");

            UserControl _NewView = GetView(view);

            if (_OldView == null)
            {
                _NewView.Loaded += View_Loaded;
                PART_Content.Content = _NewView;
            }
            else
            {
                _OldView.Loaded -= View_Loaded;
                _NewViewType = view;
                UnloadView(_OldView);
            }
        }

        private void UnloadView(UserControl view)
        {
            _SlideOut.Begin(PART_Content);
        }

        private void Background_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource != null && e.OriginalSource.ToString().Equals("System.Windows.Controls.TextBox" + "View"))
            {
                return;
            }
            DragMove();
        }

        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            _SlideIn.Begin(PART_Content);
        }

        private void ViewModel_ViewChange(object sender, ViewChangeEventArgs e)
        {
            GCBootstrapperApplication.AddLog(LogLevel.Verbose, "Enter:View.ViewModel_ViewChange():" + e.NewView.ToString());
            GCBootstrapperApplication.Dispatcher.Invoke(new Action<ViewTypeEnum>(ShowView), new object[] { e.NewView });
        }

        private void SlideOut_Completed(object sender, EventArgs e)
        {
            PART_Content.Content = null;
            ShowView(_NewViewType);
        }

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0"), DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/GrapeCity.Bootstrapper;component/view.cn.xaml", UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((Grid)target).MouseLeftButtonDown +=
                        new MouseButtonEventHandler(Background_MouseLeftButtonDown);
                    return;
                case 2:
                    this.ServerInstallLogo = (Image)target;
                    return;
                case 3:
                    this.PART_Content = (ContentPresenter)target;
                    return;
            }
            this._contentLoaded = true;
        }
    }
}

namespace GrapeCity.Bootstrapper
{
    using System;

    public class ViewChangeEventArgs
    {
        public ViewChangeEventArgs(ViewTypeEnum newView)
        {
            this.NewView = newView;
        }

        public ViewTypeEnum NewView { get; private set; }
    }
}
