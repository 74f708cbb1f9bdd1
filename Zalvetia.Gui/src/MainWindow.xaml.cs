/*
 * Main window that hosts the page frame and the custom title-bar buttons: minimize, a maximize
 * toggle, close with confirmation, and drag. It also handles the language choice, which is saved
 * in the database, and the self-update flow. On load it applies the saved or system language,
 * checks in the background whether a newer build exists so it can show the update button, and then
 * opens the index page. The update command reads the update manifest, compares its versionCode
 * with VERSION_CODE, and shows a dialog whose OK button starts an async download. Download events
 * then update the progress and run the update when it completes.
 */
using System;
using System.Windows;
using Cs.Common;
using Zalvetia.Gui.Domain;
using Cs.Http;
using MaterialDesignThemes.Wpf;
using Zalvetia.Gui.views;
using Zalvetia.Gui.helper;
using Cs.Update;
using System.Windows.Input;
using Zalvetia.Gui.db;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Threading;
using Zalvetia.Gui.Event;

namespace Zalvetia.Gui
{
    /// <summary>
    /// URL版本信息类
    /// </summary>
    public static class BuildConfig
    {
        /** 版本 */
        public static readonly int VERSION_CODE = 103;
        /** 参考引用build */
        public static readonly string VERSION_NAME = "1.0.3";
        /** 更新url: the ZALVETIA_UPDATE_URL setting, else this default */
        public static readonly string UPDATE_URL = Environment.GetEnvironmentVariable("ZALVETIA_UPDATE_URL") ?? "http://down.updates.example/update.json";
        static BuildConfig()
        {
        }

    }
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Fixed key of the single language row that InitLanguage reads and SaveLanguage writes.
        /// </summary>
        private readonly int languageId = 1;
        private MainWindowViewModel viewModel;
        /// <summary>
        /// True while btn_max_click has stretched the window over the working area; windowRect then
        /// holds the bounds to restore.
        /// </summary>
        private bool IsWindowsMaxState = false;//窗口最大化标记
        private Rect normal;
        private IUpdator updator;
        readonly object UpdateLock=new object();
        //提示更新对话框
        DialogUpdateMessageViewModel DialogUpdateMessageViewModel;
        /// <summary>
        /// Created by the update command before any download can start, and read by the OK handler
        /// and the download events. Those handlers expect it to be set.
        /// </summary>
        DialogUpdateMessageBox DialogUpdateMessageBox;
        /** 当前屏幕 */
        System.Windows.Forms.Screen CurrentScreen;
        /** 窗口大小 */
        Rect windowRect;
        /** 当前页面标签key */
        string CurrentPageLabelKey;
        /// <summary>
        /// CurrentScreen is taken before anything else. The updater and its DownloadEvent are wired
        /// before any update check can run, and the view model becomes the DataContext in
        /// InitViewModel.
        /// </summary>
        public MainWindow()
        {
            CurrentScreen = GetCurrentScreen();
            InitializeComponent();
            this.updator = new Updator(); //初始化文件更新器
            this.updator.DownloadEvent += UpdateDownloadEvent; //注册下载事件
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
            InitViewModel();
            //监听导航
            NavigationEvent.NavigationEventDelegate += HanldNavigationEvent;
        }
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
        }

        private void InitViewModel()
        {
            viewModel = new MainWindowViewModel();
            viewModel.VersionName = BuildConfig.VERSION_NAME;
            DataContext = viewModel;
            DialogUpdateMessageViewModel = new DialogUpdateMessageViewModel();
            // Initial window size values kept on the view model: 1070 by 700.
            viewModel.WindowWidth = 1070;
            viewModel.WindowHeight = 700;
        }
        public void FragmentNavigationEventHandler(object sender, System.Windows.Navigation.FragmentNavigationEventArgs e)
        {
        }
        /// <summary>
        /// 处理页面导航事件
        /// </summary>
        /// <param name="key"></param>
        public void HanldNavigationEvent(string key)
        {
            // The index page hides the page title label and shows the navigation tabs; every other
            // page does the reverse. The key is also the resource key of the title text, and it is
            // stored so OnLanguageSelectionChanged can look the title up again after a language
            // switch.
            if (key == "string_pageIndex")
            {
                viewModel.CurrentPageLabel = Visibility.Hidden;
                viewModel.NaVigationTab = Visibility.Visible;
            }
            else  //其他页面都显示
            {
                viewModel.CurrentPageLabel = Visibility.Visible;
                viewModel.NaVigationTab = Visibility.Hidden;
            }
            viewModel.CurrentPage = (string)ResourceHelper.FindResource(key);
            this.CurrentPageLabelKey = key;
        }

        private void btn_mini_click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Maximizing is emulated. The first call saves the current bounds and fills the working
        /// area of CurrentScreen, which leaves out the taskbar; the next call restores the saved
        /// bounds. For example, a 1920x1040 working area at (0,0) makes the window 1920x1040 at
        /// (0,0).
        /// </summary>
        public void btn_max_click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Screen screen = this.CurrentScreen;
            if (!IsWindowsMaxState)
            {
                this.windowRect = new Rect(this.Left, this.Top, this.Width, this.Height);
                IsWindowsMaxState = true;
                System.Drawing.Rectangle screenBounds = screen.WorkingArea;
                this.Width = screenBounds.Width;
                this.Height = screenBounds.Height;
                this.Left = screen.WorkingArea.Left;
                this.Top = screen.WorkingArea.Top;
            }
            else
            {
                this.IsWindowsMaxState = false;
                this.Width = this.windowRect.Width;
                this.Height = this.windowRect.Height;
                this.Left = this.windowRect.Left;
                this.Top = this.windowRect.Top;
            }
        }

        /// <summary>
        /// Only a change of monitor, detected by DeviceName, updates CurrentScreen and re-checks
        /// the size. This lets a window moved to a smaller screen be fitted to it.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.Screen screen = GetCurrentScreen();
            if (this.CurrentScreen.DeviceName != screen.DeviceName) //移动之后与之前不在一个屏幕
            {
                this.CurrentScreen = screen;
                this.SetWindowSize();
            }
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.SetWindowSize();
        }

        /// <summary>
        /// If the window is larger than the working area in either dimension, the flag is cleared
        /// so that btn_max_click takes its maximize branch. For example, a 1070x700 window on a
        /// 1024x728 working area becomes 1024x728. Resizing raises SizeChanged again, but the
        /// window then fits, so the check stops. A later restore goes back to the oversized bounds
        /// saved in that call.
        /// </summary>
        private void SetWindowSize()
        {
            System.Windows.Forms.Screen screen = this.CurrentScreen;
            //小于主屏分辨率
            if (this.ActualHeight > screen.WorkingArea.Height || this.ActualWidth > screen.WorkingArea.Width)
            {
                this.IsWindowsMaxState = false;
                this.btn_max_click(null, null);
            }
        }

        private System.Windows.Forms.Screen GetCurrentScreen()
        {
            return System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(this).Handle);
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_close_click(object sender, RoutedEventArgs e)
        {
            // DialogHost.Show returns an object; the is true test means only a true close
            // parameter exits, while null or false keeps the application running.
            var result = await DialogHost.Show(new DialogMessage()
            {
                DataContext = new DialogMessageViewModel()
                    {Msg = (string)FindResource("string_msg_exit")}
            }, null, ExtendedOpenedEventHandler, ExtendedClosingEventHandler) is true;

            if (result)
            {
                Application.Current.Shutdown();
            }
        }

        private void On_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Any exception from DragMove, such as when the left button is no longer pressed,
                // is ignored so it never reaches the global handler.
                DragMove();
            }
            catch
            {
                ;
            }
        }


        /// <summary>
        /// 测试用 触发异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void error(object sender, System.Windows.RoutedEventArgs e)
        {
            // Dividing by the zero variable throws DivideByZeroException at run time, which the
            // App dispatcher handler logs.
            int num = 0;
            int result = 1 / num;
        }

        /// <summary>
        /// 跳转到裁剪页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToPageCut(object sender, System.Windows.RoutedEventArgs e)
        {
            MainFrame.NavigationService.Navigate(new PageCropOffline());
        }

        private void ToPageBox(object sender, System.Windows.RoutedEventArgs e)
        {
            MainFrame.NavigationService.Navigate(new PageBox());
        }

        private void ToPageMatrix(object sender, System.Windows.RoutedEventArgs e)
        {
            MainFrame.NavigationService.Navigate(new PageMatrix(null));
        }
        private async void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void ExtendedOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs)
        {
        }

        private void ExtendedClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
        }
        /// <summary>
        /// 检查更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void CheckUpdate(object sender, RoutedEventArgs e)
        {
            // The manifest is fetched on a pool thread, and the code after the await runs back on
            // the UI thread, where the dialog is built. A null manifest returns silently. A
            // missing or non-numeric versionCode throws, and that exception is rethrown.
            try
            {
                Dictionary<string, string> updateInfo = await Task.Run(() => updator.IsCanUpdate(BuildConfig.UPDATE_URL));
                if (updateInfo == null)
                {
                    return;
                }
                int remoteVersionCode = int.Parse(updateInfo["versionCode"]);
                if (BuildConfig.VERSION_CODE < remoteVersionCode)
                {
                    string currentName = LanguageHelper.GetCurrentLanguageName(LanguageComboBox.SelectedItem.ToString());
                    // The release notes key is "comment_" followed by the current language name; a
                    // missing key throws KeyNotFoundException.
                    string comment = updateInfo["comment_" + currentName];
                    //创建更新对话框
                    DialogUpdateMessageBox = new DialogUpdateMessageBox(updateInfo);
                    DialogUpdateMessageBox.OnOkButtongClick += OnUpdateDialogOkButtongClick;
                    DialogUpdateMessageBox.OnCancelButtongClick += OnUpdateDialogCancelButtongClick;
                    DialogUpdateMessageBox.Owner = this;
                    DialogUpdateMessageBox.Msg = comment;
                    DialogUpdateMessageBox.NewVersionName = updateInfo["versionName"];
                    DialogUpdateMessageBox.ShowDialog();
                }
                else
                {
                    //没有新版本
                    DialogHelper.ShowInfo("string_msg_noupdate");
                }
            }
            catch (System.Exception err)
            {
                // Only a WebException is shown to the user. Any other exception leaves this async
                // void handler and reaches the dispatcher handler in App.
                if (err is System.Net.WebException)
                {
                    DialogHelper.ShowInfo("string_msg_webException");
                }
                else
                {
                    throw err;
                }
            }
        }
        private void OnUpdateDialogCancelButtongClick()
        {
            updator.CancelAsync();
        }
        private async void OnUpdateDialogOkButtongClick(Dictionary<string, string> updateInfo)
        {
            // Progress is reset to 0 before each download. A null manifest is only logged, and the
            // package URL is read from the url_win64 key.
            DialogUpdateMessageBox.DownloadProgress = 0;
            if (updateInfo == null)
            {
                LogHelper.WriteLog("更新信息为null,无法获取更新包的url");
                return;
            }
            updator.AsyncDowload(updateInfo["url_win64"]); //异步下载文件
        }
        /// <summary>
        /// 更新下载事件
        /// </summary>
        /// <param name="status"></param>
        /// <param name="progress"></param>
        private void UpdateDownloadEvent(UpdateStatus status, int? progress)
        {
            // The outer lock only guards scheduling. The work runs on a pool thread under the same
            // lock, so events are handled one at a time, though not always in the order they
            // arrived. Every event makes the progress bar visible, and timeout and failure change
            // nothing else. Completion sets the final progress, then runs the update.
            lock(this.UpdateLock){
                Task.Run(() =>
                {
                    lock(this.UpdateLock){
                        DialogUpdateMessageBox.DownloadProgressVisible = Visibility.Visible;
                        switch (status)
                        {
                            case UpdateStatus.downloading:  //下载事件响应 进度
                                if (progress != null)
                                {
                                    DialogUpdateMessageBox.DownloadProgress = (int)progress;
                                }
                                break;
                            case UpdateStatus.download_timeout: //下载超时
                                break;
                            case UpdateStatus.download_failed:  //下载失败
                                break;
                            case UpdateStatus.download_completed:   //下载完成
                                if (progress != null)
                                {
                                    DialogUpdateMessageBox.DownloadProgress = (int)progress;
                                }
                                updator.ExcuteUpdate();
                                break;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// 窗口加载完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Load(object sender, RoutedEventArgs e)
        {
            // The language is applied before the index page is built, because that page reads
            // resources while it is being constructed.
            this.InitLanguage(); //初始化语言
            this.CheckUpdate(); //检查更新
            //首页 (PageIndex reads resources when it is built, so it comes after the language)
            MainFrame.Navigate(new PageIndex());
        }

        private void CheckUpdate()
        {
            // This check only toggles the update button. A null manifest hides it, and otherwise
            // it is shown only when the remote versionCode is greater. Exceptions thrown inside
            // the task stay in the returned Task, which is not awaited, so the catch only covers
            // starting the task.
            try
            {
                Task.Factory.StartNew(() =>
                {
                    Dictionary<string, string> updateInfo = updator.IsCanUpdate(BuildConfig.UPDATE_URL);
                    if (updateInfo == null)
                    {
                        viewModel.IsCanUpdateVisible = Visibility.Hidden;  //当前是最新版,更新按钮默认隐藏
                        return;
                    }

                    int remoteVersionCode = int.Parse(updateInfo["versionCode"]);
                    bool isCanUpdate = BuildConfig.VERSION_CODE < remoteVersionCode;
                    viewModel.IsCanUpdateVisible = isCanUpdate ? Visibility.Visible : Visibility.Hidden;   //判断是否显示Update按钮
                });
            }
            catch (System.Exception e)
            {
                ;
            }
        }

        /// <summary>
        /// 语言选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLanguageSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected item's string is the language key. After loading it, the current page
            // title is looked up again, because the view model holds the resolved string. The
            // choice is then saved and announced to listeners.
            string key = ((ComboBox)sender).SelectedItem.ToString();
            LanguageHelper.LoadLanguage(key);
            if (!string.IsNullOrEmpty(this.CurrentPageLabelKey))
            {
                viewModel.CurrentPage = (string)ResourceHelper.FindResource(this.CurrentPageLabelKey);
            }
            SaveLanguage();
            EventService.PostLanguageChange();
        }

        /// <summary>
        /// 保存语言选择
        /// </summary>
        private void SaveLanguage()
        {
            // Updates the row with key languageId if it exists, or inserts a new row with an empty
            // Comment. A fresh context is used and disposed at the end.
            CsDbContext context = CsDbFactory.CreateDbContext();
            string selectLanguage = LanguageComboBox.SelectedItem.ToString();
            LanguageModel languageModel = context.GetLanguage(this.languageId);
            if (languageModel != null)
            {
                languageModel.CurrentLanguage = selectLanguage;
                context.UpdateLanguage();
            }
            else
            {
                languageModel = new LanguageModel();
                languageModel.Id = this.languageId;
                languageModel.CurrentLanguage = selectLanguage;
                languageModel.Comment = "";
                context.SaveLanguage(languageModel);
            }
            context.Dispose();
        }

        /// <summary>
        /// 初始化语言
        /// </summary>
        private void InitLanguage()
        {
            // Uses the saved language if there is one, otherwise the system language. Setting
            // SelectedItem to a key found among the items raises OnLanguageSelectionChanged, which
            // loads the resources and saves the choice.
            CsDbContext context = CsDbFactory.CreateDbContext();
            LanguageModel languageModel = context.GetLanguage(this.languageId);
            string key;
            if (languageModel != null)
            {
                key = languageModel.CurrentLanguage;
            }
            else
            {
                key = LanguageHelper.GetSystemLanguageKey();
            }
            //选择对应的语言刷新界面
            LanguageComboBox.SelectedItem = key;
            context.Dispose();
        }
    }
}
