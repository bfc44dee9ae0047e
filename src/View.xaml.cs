/*
 * Runs the installer's main window, which shows one page at a time in PART_Content and keeps a
 * side list of steps with their states. The constructor fixes the culture, merges two resource
 * dictionaries, binds to the shared view model, then picks the first page and step list from the
 * install state. Later page requests arrive through the view model's ViewChange event, which hands
 * ShowView to the dispatcher. ShowView takes the page from the static ViewDic cache and slides the
 * current page out, and SlideOut_Completed puts the new one in. ChangeNavigationList then moves
 * each step's state forward or back.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GrapeCity.Bootstrapper
{
    /// <summary>
    /// View.xaml 的交互逻辑
    /// </summary>
    public partial class View : Window
    {
        /// <summary>
        /// Everything after the resource setup is in a try block, so any exception there is only
        /// logged at Error level and the constructor returns with the window partly set up.
        /// </summary>
        public View()
        {
            GCBootstrapperApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,"Enter:View.ctor");

            // Both the formatting culture and the UI culture of the current thread are set to
            // en-US, whatever the system locale is, before any resource or page is loaded.
            CultureInfo ci = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentUICulture = ci;
            Thread.CurrentThread.CurrentCulture = ci;
            
            // The dictionaries are cleared first so that only the two below are merged. The styles
            // go in before the agreement, and when merged dictionaries share a key, the one added
            // later wins.
            this.Resources.MergedDictionaries.Clear();

            ResourceDictionary style = new ResourceDictionary();
            style.Source = new System.Uri(@"pack://application:,,,/GrapeCity.Bootstrapper;component/Lang/DefaultStyles.xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Add(style);

            ResourceDictionary agreement = new ResourceDictionary();
            agreement.Source = new System.Uri(@"pack://application:,,,/GrapeCity.Bootstrapper;component/Lang/DefaultAgreement.xaml", UriKind.RelativeOrAbsolute);
            this.Resources.MergedDictionaries.Add(agreement);
            GCBootstrapperApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,"View.ctor: load DefaultAgreement.xaml");


            try
            {
                // Each page built in GetView gets this same view model object, so the window and
                // all pages share one state.
                this.DataContext = GCBootstrapperApplication.ViewModel;
                // The splash screen is closed only when an engine exists, and only once the window
                // has loaded.
                if (GCBootstrapperApplication.Model.Engine != null)
                {
                    this.Loaded += (sender, e) =>
                    {
                        GCBootstrapperApplication.Model.Engine.CloseSplashScreen();
                    };
                }
                // Closing the window shuts down this dispatcher, which ends the message loop of
                // the window's thread.
                Closed += (sender, e) => this.Dispatcher.InvokeShutdown();

                // InitializeComponent has to run before ShowView, because ShowView uses
                // PART_Content and NavigationListBox, which exist only after it.
                InitializeComponent();
                this.InitStoryboard();
                this.Title = "Wyn Enterprise";
                // A product already present opens Maintenance and leaves _navigationList null, so
                // ShowView then picks the uninstall list. An upgrade uses the upgrade list, and
                // anything else uses the install list.
                if(GCBootstrapperApplication.ViewModel.State == InstallStateEnum.DetectedPresent)
                {
                    ShowView(ViewTypeEnum.Maintenance);
                }
                else if(GCBootstrapperApplication.ViewModel.UpgradeWyn)
                {
                    _navigationList = _navigationUpgradeList;
                    this.NavigationListBox.ItemsSource = _navigationList;
                    ShowView(ViewTypeEnum.Upgrade);
                }
                else
                {
                    _navigationList = _navigationInstallList;
                    this.NavigationListBox.ItemsSource = _navigationList;
                    ShowView(ViewTypeEnum.DependenciesList);
                }

                // The handler is added after the first page is shown, so from then on every page
                // change comes through ViewModel_ViewChange.
                GCBootstrapperApplication.ViewModel.ViewChange += ViewModel_ViewChange;

              
            }
            catch (Exception ex)
            {
                GCBootstrapperApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Error, "Error:View.ctor:" + ex.Message);
            }
        }
        
        //缓存已经展示的页面，在进行切换业务时，可以保存界面的状态
        public static readonly ListDictionary ViewDic = new ListDictionary();

        /// <summary>
        /// Holds the page asked for while the slide-out runs. SlideOut_Completed reads it, so a
        /// later ShowView call before the animation ends replaces the earlier request.
        /// </summary>
        private ViewTypeEnum _NewViewType;
        /// <summary>
        /// Both storyboards are built once in InitStoryboard and reused for every page change,
        /// always on PART_Content.
        /// </summary>
        private Storyboard _SlideIn;
        private Thickness _SlideInThickness;
        private Storyboard _SlideOut;
        private Thickness _SlideOutThickness;


        #region  GetView

        /// <summary>
        /// Builds the page for an enum value on its first request and stores it in ViewDic. Later
        /// requests return the same instance, so values typed into a page are kept when the user
        /// goes back to it. ViewDic is static, so this cache is shared by every View in the
        /// process.
        /// </summary>
        UserControl GetView(ViewTypeEnum view)
        {
            GCBootstrapperApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,"Enter:View.GetView():" + view.ToString());

            GCBootstrapperApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,String.Format("Culutre: {0}, UICulture: {1}", Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture));
            
            UserControl result = null;
            // ListDictionary compares keys with Equals, so boxed enum keys match by value.
            if (!ViewDic.Contains(view))
            {
                switch (view)
                {
                    case ViewTypeEnum.Install:
                        result = new InstallView();
                        break;
                    case ViewTypeEnum.Check:
                        result = new RequirementCheckView();
                        break;
                    case ViewTypeEnum.Maintenance:
                        result = new MaintenanceView();
                        break;
                    case ViewTypeEnum.Progress:
                        result = new ProgressView();     
                        break;
                    case ViewTypeEnum.Finish:
                        result = new Finish();
                        break;
                    case ViewTypeEnum.Abort:
                        result = new Abort();
                        break;
                    case ViewTypeEnum.Canceled:
                        result = new Canceled();              
                        break;
                    case ViewTypeEnum.Upgrade:
                        result = new ReadyView();
                        break;
                    case ViewTypeEnum.UserRegistration:
                        result = new UserRegistrationView();
                        break;
                    case ViewTypeEnum.DatabaseOptions:
                        result = new DatabaseOptionsView();
                        break;
                    case ViewTypeEnum.DependenciesList:
                        result = new DependenciesListView();
                        break;
                    case ViewTypeEnum.ChooseComponent:
                        result = new ChooseComponent();
                        break;
                    case ViewTypeEnum.Credential:
                        result = new CredentialView();
                        break;
                    case ViewTypeEnum.ChooseMode:
                        result = new ChooseMode();
                        break;
                    case ViewTypeEnum.ConfigurateInformation:
                        result = new ConfigurationInformationView();
                        break;
                        
                }
                // Only newly built pages are bound here; cached ones keep the binding they got on
                // creation.
                result.DataContext = GCBootstrapperApplication.ViewModel;

                ViewDic.Add(view, result);
            }
            else
            {
                result = (UserControl)ViewDic[view];
            }
            // Logs the control's Name, which may be empty when the page sets none.
            GCBootstrapperApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,"Result:View.GetView():" + (result != null ? result.Name : "null"));
            return result;
        }

        /// <summary>
        /// Any exception in here is logged at Verbose level and swallowed, so a failed page change
        /// leaves the current page in place.
        /// </summary>
        private void ShowView(ViewTypeEnum view)
        {
            try
            {
                GCBootstrapperApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,"Enter:View.ShowView():" + view.ToString());
                GCBootstrapperApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,"check:View.ShowView():GetNewView");
                UserControl currentView = GetView(view);
                UserControl _OldView = PART_Content.GetValue(ContentPresenter.ContentProperty) as UserControl;
                // A shown page slides out first and SlideOut_Completed puts in the page asked for
                // last; the side list below is updated at once, for every page asked for.
                if (_OldView != null)
                {
                    // The old page loses its Loaded handler because SlideOut_Completed adds it
                    // again each time a page is shown. Without this, a page shown twice would
                    // start the slide-in twice.
                    _OldView.Loaded -= View_Loaded;
                    _NewViewType = view;
                    UnloadView(_OldView);
                }
                else
                {
                    // With no page shown yet, the content is set at once and the slide-in starts
                    // when the page raises Loaded.
                    currentView.Loaded += View_Loaded;
                    this.PART_Content.Content = currentView;
                }
                // The list is null here only on the Maintenance start path from the constructor.
                // The first page then chooses it: ChooseComponent gives the modify list and
                // Maintenance gives the uninstall list, and it stays that way afterwards.
                if (_navigationList == null)
                {
                    if (view == ViewTypeEnum.ChooseComponent)
                    {
                        _navigationList = _navigationModifyList;
                        this.NavigationListBox.ItemsSource = _navigationList;
                    }
                    else if (view == ViewTypeEnum.Maintenance)
                    {
                        _navigationList = _navigationUninstallList;
                        this.NavigationListBox.ItemsSource = _navigationList;

                    }
                }


                // For a full Wyn install, showing Progress inserts a Database Options step at
                // index 6. In the seven-entry install list, index 6 is Installation Complete, so
                // the new step lands between Installing and Installation Complete. The insert
                // happens each time Progress is shown with these flags.
                if (view == ViewTypeEnum.Progress && GCBootstrapperApplication.ViewModel.InstallWyn && GCBootstrapperApplication.ViewModel.AllComponentsInstall)
                {
                    _navigationList.Insert(6, new NavigationModel()
                    {
                        Title = "Database Options",
                        NavigationCondition = NavigationCondition.WillExecute,
                        ViewType = ViewTypeEnum.DatabaseOptions
                    });
                }
                // The step states change at request time, before the slide-out animation has
                // finished.
                ChangeNavigationList(view);
            }
            catch(Exception ex) 
            {
                GCBootstrapperApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose, "Show view expection. " + ex.Message + " \r\n " + ex.StackTrace + ":");
            }
            
        }

        /// <summary>
        /// Slide-in runs for 500 ms from a margin of (500,0,-500,0) to 0. The left margin of +500
        /// with a right margin of -500 shifts the content 500 px right without changing its width,
        /// and a DecelerationRatio of 0.8 slows it over the last 80% of the time. Slide-out runs
        /// for 400 ms from 0 to (-500,0,500,0), moving left, and with a ratio of 1 it slows down
        /// the whole time.
        /// </summary>
        void InitStoryboard()
        {
            _SlideIn = new Storyboard();
            ThicknessAnimation _SlideInAnimation = new ThicknessAnimation();
            _SlideInAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 500));

            _SlideInThickness = new Thickness(500, 0, -500, 0);
            _SlideInAnimation.From = _SlideInThickness;
            _SlideInAnimation.To = new Thickness(0);
            _SlideInAnimation.DecelerationRatio = 0.8;

            // No target element is set here. Begin(PART_Content) supplies it, so the animations
            // move the presenter's Margin and not the page itself.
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
            // Completed is attached once, and it is the only place a new page is put in while an
            // old one is shown.
            _SlideOut.Completed += SlideOut_Completed;
            _SlideOut.Children.Add(_SlideOutAnimation);
        }

        private void UnloadView(UserControl view)
        {
            // The slide moves the PART_Content presenter, which holds whichever page is currently
            // shown.
            _SlideOut.Begin(PART_Content);
        }

        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on each Loaded of a page whose handler is hooked, so every shown page slides
            // in.
            _SlideIn.Begin(PART_Content);
        }

        private void SlideOut_Completed(object sender, EventArgs e)
        {
            // The page comes from the cache, so going back to a page reuses the instance shown
            // before.
            UserControl _NewView = GetView(_NewViewType);
            _NewView.Loaded += View_Loaded;
            PART_Content.Content = _NewView;
        }
        #endregion

        #region 导航
        /// <summary>
        /// The state of one step in the side list. ChangeNavigationList moves steps between these
        /// states.
        /// </summary>
        private enum NavigationCondition
        {
            //已执行完成
            Executed,
            //正在执行中
            Executing,
            //将要执行
            WillExecute,
            //执行错误
            ExecuteError,
        }
        /// <summary>
        /// The class raises no change notifications, so ChangeNavigationList calls Items.Refresh
        /// after it edits states.
        /// </summary>
        private class NavigationModel
        {
            public string Title { get; set; }
            public NavigationCondition NavigationCondition { get; set; }
            public ViewTypeEnum ViewType { get; set; }
        }
        /// <summary>
        /// Points to one of the four lists below and is set in the constructor or in the first
        /// ShowView. Those lists are instance fields and are changed in place.
        /// </summary>
        List<NavigationModel> _navigationList;
        /// <summary>
        /// Entries follow the forward order of the install flow, and ChangeNavigationList compares
        /// positions in this order to tell a step forward from a step back.
        /// </summary>
        List<NavigationModel> _navigationInstallList = new List<NavigationModel>
        {
            new NavigationModel()
                {
                    Title="Required Components", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.DependenciesList
                },
            new NavigationModel()
            {
                Title="Software Agreement", NavigationCondition = NavigationCondition.WillExecute , ViewType = ViewTypeEnum.Install
            },
            new NavigationModel(){ Title="Installation Configuration", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.ChooseComponent},
            new NavigationModel(){ Title="Credentials", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.Credential},
            new NavigationModel(){ Title="Software Register", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.UserRegistration},
            new NavigationModel(){ Title="Installing", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.Progress},
            new NavigationModel(){ Title="Installation Complete", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.Finish},
        };
        /// <summary>
        /// Used when the first page shown is Maintenance.
        /// </summary>
        List<NavigationModel> _navigationUninstallList = new List<NavigationModel>
        {
             new NavigationModel(){ Title="Unload Database", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.Maintenance},
            new NavigationModel(){ Title="Uninstalling", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.Progress},
            new NavigationModel(){ Title="Uninstallation Complete", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.Finish},
        };

        /// <summary>
        /// Used when ShowView is first called with ChooseComponent and no list has been chosen yet.
        /// </summary>
        List<NavigationModel> _navigationModifyList = new List<NavigationModel>
        {
            new NavigationModel(){ Title="Modification Configuration", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.ChooseComponent},
            new NavigationModel(){ Title="Modifying", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.Progress},
            new NavigationModel(){ Title="Modification Complete", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.Finish},
        };

        /// <summary>
        /// Chosen in the constructor when UpgradeWyn is set.
        /// </summary>
        List<NavigationModel> _navigationUpgradeList = new List<NavigationModel>
        {
            new NavigationModel(){ Title="Ready", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.Upgrade},
            new NavigationModel(){ Title="Upgrading", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.Progress},
            new NavigationModel(){ Title="Upgrade Complete", NavigationCondition = NavigationCondition.WillExecute ,ViewType = ViewTypeEnum.Finish},
        };
        #endregion

        #region 事件

        /// <summary>
        /// 在上边拖动
        /// </summary>
        private void Background_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //点击主机上的文本框不能拖拽窗口
            if (e.OriginalSource != null && e.OriginalSource.ToString().Equals("System.Windows.Controls.TextBoxView"))
            {
                // The source is matched by its type name as a string, so a press inside a text
                // box's inner view selects text and does not move the window.
                return;
            }
            // DragMove moves the window while the left button stays pressed.
            this.DragMove();
        }

#endregion

        #region model的一些事件
        /// <summary>
        /// 窗体切换
        /// </summary>
        private void ViewModel_ViewChange(object sender, ViewChangeEventArgs e)
        {
            GCBootstrapperApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,"Enter:View.ViewModel_ViewChange():" + e.NewView.ToString());
            
            // ShowView changes controls, so it is run through
            // GCBootstrapperApplication.Dispatcher. Invoke waits until ShowView returns before the
            // handler finishes.
            GCBootstrapperApplication.Dispatcher.Invoke(new Action<ViewTypeEnum>(ShowView),e.NewView);

		}
        /// <summary>
        /// 切换导航栏
        /// </summary>
        private void ChangeNavigationList(ViewTypeEnum view)
        {
            // With no list set or an empty list, no step state changes.
            if (_navigationList == null || _navigationList.Count == 0)
            {
                return;
            }
            try
            {
                // On Abort or Canceled, every step that is Executing or still WillExecute becomes
                // ExecuteError. Steps already Executed keep their state, and the method returns
                // before the index logic.
                if (view == ViewTypeEnum.Abort || view == ViewTypeEnum.Canceled)
                {
                    foreach (var nav in from n in _navigationList
                                        where n.NavigationCondition == NavigationCondition.Executing || n.NavigationCondition == NavigationCondition.WillExecute
                                        select n)
                    {
                        nav.NavigationCondition = NavigationCondition.ExecuteError;
                    }
                    NavigationListBox.Items.Refresh();
                    return;
                }

                // A page that has no step in the current list, such as Check, leaves all states
                // unchanged.
                if (_navigationList.FirstOrDefault(n => n.ViewType == view) != null)
                {
                    // Example in the install list: Credentials at index 3 is Executing and
                    // Software Register at index 4 is asked for. Since 3 < 4, index 3 becomes
                    // Executed and index 4 Executing. Going back to index 2 instead gives 3 > 2,
                    // so index 3 returns to WillExecute.
                    int oldIndex = _navigationList.FindIndex(n => n.NavigationCondition == NavigationCondition.Executing);
                    // FindIndex returns the first match, so if a ViewType were listed twice, its
                    // first entry would be used. When the same page is asked for again, oldIndex
                    // equals newIndex, so the step is first set to WillExecute and then back to
                    // Executing.
                    int newIndex = _navigationList.FindIndex(n => n.ViewType == view);
                    if (oldIndex != -1)
                    {
                        if (oldIndex < newIndex)
                        {
                            _navigationList[oldIndex].NavigationCondition = NavigationCondition.Executed;
                        }
                        else
                        {
                            _navigationList[oldIndex].NavigationCondition = NavigationCondition.WillExecute;
                        }
                    }
                    // Finish is marked Executed at once, so no step stays Executing when the flow
                    // ends.
                    if (view == ViewTypeEnum.Finish)
                    {
                        _navigationList[newIndex].NavigationCondition = NavigationCondition.Executed;
                    }
                    else
                    {
                        _navigationList[newIndex].NavigationCondition = NavigationCondition.Executing;
                    }
                    NavigationListBox.Items.Refresh();
                }
            }
            catch (Exception ex)
            {
                GCBootstrapperApplication.AddLog(Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel.Verbose,"ChangeNavigationList Error:" + ex.Message);
            }
        }
        #endregion


    }
    #region 类
    /// <summary>
    /// Carries the page asked for in a ViewChange event. NewView can only be set through this
    /// constructor.
    /// </summary>
    public class ViewChangeEventArgs
    {
        public ViewChangeEventArgs(ViewTypeEnum newView)
        {
            NewView = newView;
        }
        public ViewTypeEnum NewView { get; private set; }
    }

    /// <summary>
    /// ComboBoxItem绑定bool
    /// </summary>
    public class SelectComboItemToSetBool
    {
        /// <summary>
        /// Pairs the text shown for a combo box item with the bool the item stands for. ItemDiaplay
        /// holds the text and ItemValue the bool.
        /// </summary>
        public SelectComboItemToSetBool(string displayValue, bool itemValue)
        {
            ItemDiaplay = displayValue;
            ItemValue = itemValue;
        }

        public string ItemDiaplay { get; set; }
        public bool ItemValue { get; set; }
    }
    #endregion
}
