/*
 * Code-behind for the home page: it lists devices, shows the selected device's play list and
 * settings, and sends control commands through each device's cmdHelper. FindMatrix builds the
 * device list. It either takes the stored play matrix, merging database layout into live
 * ConnectPool devices, or takes all pool devices filtered by sync group. It reruns on load, on
 * device scans, on group checkbox changes and on matrix selection. Selecting a device clears the
 * view model, registers OnDeviceMessageListen and starts GetData2; messages from that device then
 * refresh play list, setting, color and speed on the UI thread. Most handlers first re-read
 * CurrentDevice from DeviceListView.SelectedItem, and the angle picture upload re-encodes a
 * bundled image, transcodes, zips and sends it to every listed device while averaging their
 * progress.
 */
using Cs.Common;
using Zalvetia.Core.connectivity;
using Zalvetia.Core.constants;
using Zalvetia.Core.entity;
using Zalvetia.Core.service;
using Zalvetia.Core.services;
using Zalvetia.FFmpeg;
using Zalvetia.Gui.db;
using Zalvetia.Gui.Domain;
using Zalvetia.Gui.Event;
using Zalvetia.Gui.helper;
using Cs.Http;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Castle.Core.Internal;
using System.Threading.Tasks;


namespace Zalvetia.Gui.views
{
    /// <summary>
    /// 主页 页面
    /// </summary>
    public partial class PageIndex : Page
    {
        // 记录拖动起始点
        private Point previousMousePos;
        //angle 图片
        private const string AnglePictureSrc = "csanglepic.jpg";

        /// <summary>
        /// Name of the PNG copy written under Assets; it is the file name in GetAnglePicturePath
        /// and is also passed to the transcode options.
        /// </summary>
        private const string AnglePicture = "csanglepic.png";

        /// <summary>
        /// Single view model, created in init and set as DataContext; handlers change the page's
        /// state through it.
        /// </summary>
        PageIndexViewModel viewModel;
        //当前显示的 进度控件 slider
        private Slider currentSlider = null;

        /// <summary>
        /// True while the mouse is over a slider; it keeps SliderTimeOur from hiding that slider
        /// and keeps SetSetting from overwriting values the user is adjusting.
        /// </summary>
        private bool IsSliderFocused = false;
        /**
     * 常量
     */
        private const int NoSelectedIndex = -1;
        /// <summary>
        /// Compared with Device.id in SettingBtnClick, so the listed device whose id is 0 is
        /// treated as the master there; NoSelectedIndex (-1) is the stored sync group value meaning
        /// no group.
        /// </summary>
        private const int MasterIndex = 0;  
 
        /// <summary>
        /// Cached selected device. Most handlers reassign it from DeviceListView.SelectedItem
        /// before use; ColorClick is one that uses it as cached.
        /// </summary>
        private Device CurrentDevice;

        /// <summary>
        /// Database access for matrices; created in the constructor and read in OnPageLoaded and
        /// FindMatrix.
        /// </summary>
        private ICsDbContext _dbContext = null;

        /// <summary>
        /// 支持的格式规格
        /// </summary>
        private IList<string> supportWirelessDeviceType;

        /// <summary>
        /// Configuration source for the wireless type list and for the per-type DeviceConfig used
        /// by the angle picture upload.
        /// </summary>
        private IAppConfig _appConfig = null;


        private object _downloadProgressLock = new object();
        private Timer timer = null;
        private object timerLock = new object();

        /// <summary>
        /// Taken in DeviceUploadProgressEvent so that progress reports are processed one at a time
        /// while uploadList is summed.
        /// </summary>
        private object _uploadProgressLock = new object();

        /// <summary>
        /// One entry per device for the current angle picture upload; onTranscodeCallback replaces
        /// it with a new list and UpdateProgress averages over it.
        /// </summary>
        private List<DeviceUploadModel> uploadList = new List<DeviceUploadModel>();



    /// <summary>
    /// init runs first so DataContext exists before the XAML bindings are built.
    /// </summary>
    public PageIndex()
    {
        init();
        InitializeComponent();
            _appConfig = new CacheAppConfig();
            // Device types treated as wireless; SettingBtnClick and AngleBtnClick branch on
            // whether a device's getDeviceType() is in this list.
            supportWirelessDeviceType = _appConfig.GetSupportWirelessDeviceType();
            // Created before any Loaded event, which is where OnPageLoaded first reads it.
            _dbContext = CsDbFactory.CreateDbContext();
        }

       
        private void init()
        {

            // Runs before InitializeComponent, so nothing here may touch named XAML elements;
            // those fields are only assigned by InitializeComponent.
            viewModel = new PageIndexViewModel();
            //set toggle button text
            viewModel.ToggleButtonText = (string)FindResource("string_angle_setting");
            //set view model
            this.DataContext = viewModel;

            //默认进度条
            viewModel.AnglePictureDownloadProgressColor =(SolidColorBrush) ResourceHelper.FindResource("color_brush_progress_ok");
        }

      


        //添加事件处理，页面每次显示（包括返回）时执行
        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            NavigationEvent.PostNavigation("string_pageIndex");
            // 设备扫描监听事件
            EventsService.OnDeviceScan += OnDeviceScanListen;
            // 刷新设备监听事件
            EventsService.OnDeviceRefresh += OnDeviceRefreshListen;

            // Clears any previous selection before the matrix list is replaced; FindMatrix later
            // selects the stored matrix, if any, on the UI thread.
            this.MatrixComboBox.SelectedIndex = -1;
            this.MatrixComboBox.SelectedItem = null;

            // 类似广告牌的配置项
            IList<MatrixModel> matrixs = _dbContext.GetAllMatrixs();
            // Assigned before FindMatrixAsync starts, because FindMatrix looks up the combo box
            // item in MatrixList by MatrixId.
            this.viewModel.MatrixList = matrixs;
            // Runs on a pool thread, so the page appears before the device list is built.
            FindMatrixAsync();

        }


        //移除事件处理
        private void OnPageUnLoaded(object sender, RoutedEventArgs e)
        {

            // The two subscriptions are removed here because OnPageLoaded adds them on every load;
            // without this each return to the page would add another handler to the static events.
            ScheduleExecutor.cancel(timer);
            // 设备扫描监听事件
            EventsService.OnDeviceScan -= OnDeviceScanListen;
            // 刷新设备监听事件
            EventsService.OnDeviceRefresh -= OnDeviceRefreshListen;
        }
       


        /// <summary>
        /// Calls FindMatrix on the raising thread rather than through FindMatrixAsync; the
        /// Synchronized attribute still makes it wait for any run in progress.
        /// </summary>
        public void OnDeviceScanListen()
        {
            FindMatrix();
        }

        public void OnDeviceRefreshListen()
        {
            // Only starts a UDP scan; it does not rebuild the device list itself.
            UdpService.getInstance().scanDevices();
        }

        /// <summary>
        /// Registered per device in SelectedDevice. Work is marshalled with Dispatcher.Invoke,
        /// which holds the reporting thread until the UI update finishes.
        /// </summary>
        public void OnDeviceMessageListen(Device device, DeviceMsgCode code ,string position , int? downloadState)
        {
            
            this.Dispatcher.Invoke(() =>
            {

                // Messages from any device other than the cached CurrentDevice are ignored, so
                // only the selected device updates the page.
                if(device.DeviceNo!= this.CurrentDevice?.DeviceNo)
                {
                    return;
                }

                switch (code)
                {

                    // A play list change and a current-song change both rebuild the whole play
                    // list, which also recomputes IsPlayingState.
                    case DeviceMsgCode.PlayListChange:
                        {
                            SetPlayList();
                        }
                        break;
                    // Reloads the setting into the view model, except while a slider is hovered
                    // (see SetSetting).
                    case DeviceMsgCode.SettingChange:
                        {
                            SetSetting();
                        }
                        break;
                    case DeviceMsgCode.CurrentPlaySong:
                        {
                            SetPlayList();
                        }
                        break;
                    case DeviceMsgCode.Speed:
                        {
                            SetSpeed();
                        }
                        break;
                    case DeviceMsgCode.Color:
                        {
                            SetColor();

                        }
                        break;
                    // Going offline clears the shown data and play list but does not remove the
                    // device from the list.
                    case DeviceMsgCode.DeviceOffline:
                        {
                            viewModel.ClearData();
                            viewModel.ClearPlayList();
                        }
                        break;
                }

            });
        }

        


        /// <summary>
        /// 设置背景色
        /// </summary>
        private void SetColor()
        {
            // Reads the selection again instead of using the message's device, so the shown color
            // belongs to the list selection; with nothing selected ColorState becomes null.
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            this.viewModel.ColorState = this.CurrentDevice?.Color;
        }

        /// <summary>
        /// 设置电机转速状态
        /// </summary>
        private void SetSpeed()
        {
            // Speed is null when nothing is selected and is passed to the view model as such.
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            this.viewModel.SpeedState = this.CurrentDevice?.Speed;
        }
      

        /// <summary>
        /// 异步寻找 Matrix
        /// </summary>
        private void FindMatrixAsync()
        {
            //异步执行
            Task.Run(() =>
            {
                // FindMatrix touches controls only inside Dispatcher.Invoke, which is what lets it
                // run on a pool thread here.
                FindMatrix();
            });
        }

        /// <summary>
        /// 寻找播放矩阵
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void FindMatrix()
        {
            //获取全部设备
            IList<Device> devices = ConnectPool.getInstance().getDevices();
            //找到当前矩阵
            MatrixModel matrix = null;
            // The stored matrix id decides the branch: a missing id or a database miss both lead
            // to the no-matrix branch.
            int? matrixId = CsDomain.GetMatrixId();
            if (matrixId!=null)
            {
                matrix = _dbContext.GetMatrix(matrixId);
            }
            
            //寻找矩阵
            if (matrix != null)
            { 
                viewModel.CurrentMatrix = matrix;
                // MatrixList may lack this matrix; the lookup then yields null and the combo box
                // shows no selection.
                var matrixModel = this.viewModel.MatrixList?.FirstOrDefault(m => m.MatrixId == matrix.MatrixId);
                //找不到也没事，直接选定位null
                this.Dispatcher.Invoke(() =>
                {
                    // Changing SelectedItem raises the combo box's SelectionChanged when the item
                    // differs; a handler that calls FindMatrixAsync then waits for this run, since
                    // FindMatrix is Synchronized.
                    this.MatrixComboBox.SelectedItem = matrixModel;
                });
                // Stores the id again so it matches the matrix actually loaded.
                CsDomain.SetMatrixId(matrix.MatrixId);
                // Each matrix entry becomes one Device: a live one from ConnectPool, or a new
                // placeholder, so the list has exactly one entry per matrix device.
                IList<DeviceModel> dm = matrix.Devices;
                
                List<Device> ds = new List<Device>();
                foreach (DeviceModel dmm in dm)
                {
                    Device d = ConnectPool.getInstance().FindDevice(dmm.DeviceNo);
                    if (d != null)
                    {
                        // Devices that support matrix positions keep their own reported values;
                        // for the others the database layout overwrites id, master, wiring, sync
                        // id, mode, position and grid fields.
                        if (!d.DeviceConfig.IsSupportMatrixPosition)
                        {
                            //假如该设备不支持矩阵显示调试位置
                            //就用本地设备的数据库设置，就算本地没有数据
                            //使用远端数据
                            d.id = dmm.Id;
                            d.master = dmm.Master;
                            d.wired = dmm.Wired;
                            d.syncId = dmm.SyncId;
                            d.mode = dmm.Mode;
                            d.PositionW = dmm.PositionW;
                            d.PositionH = dmm.PositionH;
                            d.gw = dmm.Gw;
                            d.gh = dmm.Gh;
                            // Marks matrix members as not single, which makes SelectedDevice show
                            // the angle controls for them.
                            d.IsSingleDevice = false;
                        }
                        ds.Add(d);
                    }
                    else
                    {

                        //本来就不存在这个设备，使用数据库设置
                        d = new Device(dmm.DeviceNo, "", dmm.Id, dmm.Master, dmm.Wired, dmm.SyncId, dmm.Mode,
                            dmm.PositionW, dmm.PositionH, dmm.Gw, dmm.Gh, false);
                        // The placeholder built from database values is registered in ConnectPool
                        // as well as added to the list.
                        ConnectPool.getInstance().add(d);
                        ds.Add(d);
                    }
                }
                // In the matrix branch the pool's full device list is discarded; only matrix
                // members are shown.
                devices = ds;
            }
            else
            {

                // No matrix: the combo box selection and stored id are cleared, and the full pool
                // list is kept for the sync-group filter below.
                this.Dispatcher.Invoke(() =>
                {
                    this.MatrixComboBox.SelectedItem = null;
                });
                viewModel.CurrentMatrix = null;
                CsDomain.SetMatrixId(null);
            }

            // Orders devices by ascending id before they are handed to the view model.
            devices = devices.OrderBy(d => d.id).ToList();
            // Async lambda: the code after the dialog's await continues later on the UI thread.
            this.Dispatcher.Invoke(async () =>
            {
                //没有播放矩阵时，按同步分组过滤设备
                if(matrix == null)
                {
                    //是否勾选了同步分组
                    bool? b = this.SyncGroupCheckBox.IsChecked;
                    // Sync-group filtering applies only with no matrix and the checkbox checked; a
                    // null IsChecked counts as unchecked.
                    if (b != null && (bool)b)
                    {
                        var CurrentSyncGroup = CsDomain.GetSyncGroup();
                        // A stored group of null or NoSelectedIndex falls back to the selected
                        // device's syncId, and with no selection the list stays unfiltered.
                        // Example: stored group 2 keeps only devices whose syncId is 2.
                        if (CurrentSyncGroup != null && CurrentSyncGroup != NoSelectedIndex)
                        {
                            
                            devices = devices.Where(d => d.syncId == CurrentSyncGroup).ToList();
                        }
                        else
                        {
                            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
                            
                            if (this.CurrentDevice!=null)
                            {
                               
                                devices = devices.Where(d => d.syncId == this.CurrentDevice.syncId).ToList();
                               
                            }
                        }
                    }
                }
                viewModel.UpdateDevices(devices);
                // Selects the first entry when nothing is selected after the rebuild.
                if (this.DeviceListView.SelectedItem == null)
                {
                    this.DeviceListView.SelectedIndex = 0;
                }

                //不能使用播放矩阵的情况下
                if (matrix == null)
                {
                    //提示先创建矩阵
                    List<Device> temp = devices.Where(device => device.master==DeviceConstants.MasterId && !device.IsSingleDevice).ToList();
                    // Only the first master that is not a single device is checked; a zero or
                    // negative width or height means no layout has been set for it.
                    if (!temp.IsNullOrEmpty())
                    {
                        Device firstDevice = temp[0];
                        if (firstDevice.PositionH <= 0|| firstDevice.PositionW <= 0 )
                        {
                            //提示
                            if (GlobalVariable.IsShowConfigMatrixDialog)
                            {
                                // Either answer clears GlobalVariable.IsShowConfigMatrixDialog, so
                                // the prompt does not repeat on later rebuilds unless the flag is
                                // set again elsewhere.
                                string msg = (string)ResourceHelper.FindResource("string_label_selectorcreateMatrix");
                                if(await DialogHost.Show(new DialogMessage { DataContext = new DialogMessageViewModel { Msg = msg } }) is true)
                                {
                                    GlobalVariable.IsShowConfigMatrixDialog = false;

                                    // Navigates to PageMatrix with a null id, unlike
                                    // NavToPageMatrix, which passes the selected matrix id.
                                    this.NavigationService.Navigate(new PageMatrix(null));
                                }
                                else
                                {
                                    GlobalVariable.IsShowConfigMatrixDialog = false;
                                }
                            }
                        }
                    }


                }

            });
        }


        /// <summary>
        /// 多选框 的 选中与不选中，重新扫描刷新
        /// 有关分组的操作
        /// 寻找播放矩阵
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGroupCheckBoxChecked(object sender, EventArgs e)
        {
            // Checking and unchecking both rebuild the list; FindMatrix reads IsChecked itself.
            FindMatrixAsync();
        }

        private void OnGroupCheckBoxUnChecked(object sender, EventArgs e)
        {
            FindMatrixAsync();
        }

         
        /// <summary>
        /// 进度滑动条定时事件处理
        /// </summary>
        /// <param name="state"></param>
        private void SliderTimeOur(object state)
        {
            // Controls are changed inside Dispatcher.Invoke, so this callback may run on any
            // thread.
            this.Dispatcher.Invoke(() =>
            {
                // A hovered slider stays open; SliderOnMouseLeave schedules another check for it.
                if (currentSlider != null && !IsSliderFocused)
                {
                    currentSlider.Visibility = Visibility.Collapsed;
                    currentSlider = null;
                    IsSliderFocused = false;
                }
            });
        }

        /// <summary>
        /// 重置 ，设置 当前 slider
        /// </summary>
        /// <param name="slider"></param>
        private void setCurrentSlider(Slider slider)
        {
            //set visiable
            this.slider_angle.Visibility = slider == this.slider_angle ? Visibility.Visible : Visibility.Collapsed;
            // When slider is one of the four sliders, exactly that one is visible; any other value
            // hides all four.
            this.slider_angle2.Visibility = slider == this.slider_angle2 ? Visibility.Visible : Visibility.Collapsed;

            this.slider_light.Visibility = slider == this.slider_light ? Visibility.Visible : Visibility.Collapsed;
            this.slider_volume.Visibility = slider == this.slider_volume ? Visibility.Visible : Visibility.Collapsed;

            // Remembered for SliderTimeOur, which collapses this slider when the scheduled call
            // runs unless it is hovered.
            this.currentSlider = slider;
            // 设置定时器
            //slider 显示5s 后自动关闭
            ScheduleExecutor.execute(SliderTimeOur, null, viewModel.SliderTimeOutTime, 0);
        }

     
        #region 左边设备列表
        /// <summary>
        /// 切换选中的设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeviceSelect(object sender, SelectionChangedEventArgs e)
        {
            // Stores the selected device's syncId as the current group, so sync-group filtering in
            // FindMatrix follows the last selected device; no selection stores null, which
            // FindMatrix treats as no stored group.
            CurrentDevice = this.DeviceListView.SelectedItem as Device;
            CsDomain.SetSyncGroup(CurrentDevice?.syncId);
            SelectedDevice();
        }

        /// <summary>
        /// 鼠标 互动事件，选中 设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceListViewPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Also runs on mouse down, so clicking the device that is already selected reloads its
            // data although the selection does not change.
            SelectedDevice();
        }

        /// <summary>
        /// 被选中的设备
        /// </summary>
        private void SelectedDevice()
        {
            // The view model is cleared before setting, color and speed are reapplied, so values
            // from the previously selected device are not left behind.
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;

            // 清空演示列表
            viewModel?.ClearPlayList();
            viewModel?.ClearData();
            //设置setting 
            this.SetSetting();
            //设置背景色状态
            this.SetColor();
            //设置电机转速状态
            this.SetSpeed();

            // With no selection the panels stay as they were and no request is sent.
            if (this.CurrentDevice == null)
            {
                return;
            }

            //设置调试面板
            if (this.CurrentDevice.IsSingleDevice)
            {
                //不由需要角度调节
                viewModel.SingleDeviceInVisibility = Visibility.Collapsed;
                viewModel.SingleDeviceVisibility = Visibility.Visible;
            }
            else
            {
                //由需要角度调节
                viewModel.SingleDeviceInVisibility = Visibility.Visible;
                viewModel.SingleDeviceVisibility = Visibility.Collapsed;
            }


            // Added after the view model is cleared, so replies from this device land on an empty
            // view.
            CurrentDevice.AddMessageEventHandler(this.OnDeviceMessageListen);

            //获取设备的数据
            this.GetData2();

        }

        /// <summary>
        /// 依次获取设备的播放列表、配置、云账号、背景色和电机转速
        /// </summary>
        private void GetData2()
        {
            // The pool thread reads CurrentDevice at every step, so if the selection changes
            // mid-sequence the later requests go to the newly selected device.
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            ThreadPoolUtils.execut(delegate
            {
                //获取设备的播放列表
                this.CurrentDevice?.cmdHelper?.getPlayList();
                // The 500 ms gaps space out the requests: with the cloud account request there are
                // four sleeps (about 2 s), otherwise three (about 1.5 s).
                Thread.Sleep(500);
                //获取设备的初始化信息
                this.CurrentDevice?.cmdHelper?.getSetting();
                Thread.Sleep(500);
                // Comparing with false skips the request both when the account is already fetched
                // and when CurrentDevice is null.
                if (this.CurrentDevice?.IsGetCloudAccount == false)
                {
                    //获取设备的云账号
                    this.CurrentDevice?.cmdHelper?.getDeivceCloudAccount();
                    Thread.Sleep(500);
                }
                //获取设备的背景色
                this.CurrentDevice?.cmdHelper?.getTone();
                Thread.Sleep(500);
                //获取设备的电机转速
                this.CurrentDevice?.cmdHelper?.getElectricMotorSpeed();
            });
        }



        #endregion

        #region 中间


        private void SetPlayList()
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            // Replaces the shown list with the device's cached playList.
            viewModel?.SetPlayList(this.CurrentDevice.playList);
            // Playing needs both the song play state and the setting's run flag; a null setting
            // counts as paused. Example: song state playing but runing not DeviceRunning shows
            // paused.
            if (this.CurrentDevice.CurrentPlaySongPlayState == DeviceConstants.PlaySongPlayStatePlaying)
            {
                if (this.CurrentDevice.setting?.runing == DeviceConstants.DeviceRunning)
                {
                    //播放
                    this.viewModel.IsPlayingState = true;
                    return;
                }
            }
            //暂停
            this.viewModel.IsPlayingState = false;

        }

        private void SetSetting()
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            // Skipped while a slider is hovered so an incoming setting does not move the slider
            // under the pointer; the play state below is still updated.
            if (!IsSliderFocused)
            {
                viewModel?.SetSetting(this.CurrentDevice.setting);
            }

            if (this.CurrentDevice.CurrentPlaySongPlayState == DeviceConstants.PlaySongPlayStatePlaying)
            {
                if (this.CurrentDevice.setting?.runing == DeviceConstants.DeviceRunning)
                {   
                    //播放
                    this.viewModel.IsPlayingState = true;
                    return;
                }
            } 

            //暂停
            this.viewModel.IsPlayingState = false;
        }

        // 切换地方配置面板
        private void SettingBtnClick(object sender, RoutedEventArgs e)
        {
            // Shows the setting panel and the button leading back to the angle panel;
            // AngleBtnClick sets the same four properties the other way round.
            viewModel.SettingBtnVisibility = Visibility.Collapsed;
            viewModel.AngleBtnVisibility = Visibility.Visible;
            viewModel.SettingPanelVisibility = Visibility.Visible;
            viewModel.AnglePanelVisibility = Visibility.Collapsed;

            IList<Device> devices = viewModel.Devices;
            // The master is the listed device whose id equals MasterIndex (0), which need not be
            // the selected device.
            Device masterDevice = devices.FirstOrDefault(d => d.id == MasterIndex);

            // Only a wireless master is told to play entry 0; other masters get no command.
            if (masterDevice != null && supportWirelessDeviceType.Contains(masterDevice.getDeviceType()))
            {
                masterDevice.cmdHelper?.changeSong((0));
            }
        }



        #endregion

        #region 右边调试

        //切换到调试面板
        private void AngleBtnClick(object sender, RoutedEventArgs e)
        {
            viewModel.SettingBtnVisibility = Visibility.Visible;
            viewModel.AngleBtnVisibility = Visibility.Collapsed;
            viewModel.SettingPanelVisibility = Visibility.Collapsed;
            viewModel.AnglePanelVisibility = Visibility.Visible;

            //使用无线的话，wifi ,5g 模块，不需要显示图片
            this.CurrentDevice=this.DeviceListView.SelectedItem as Device;
            // Wireless types get the anglePicture command and the picture upload area is hidden;
            // other types show it for UploadAnglePicture. With nothing selected visibility is left
            // unchanged.
            if (this.CurrentDevice!=null)
            {
                if (supportWirelessDeviceType.Contains(this.CurrentDevice.getDeviceType()))
                {
                    this.CurrentDevice.cmdHelper?.anglePicture();
                    viewModel.AnglePicturvisibility = Visibility.Collapsed;
                }
                else
                {
                    viewModel.AnglePicturvisibility = Visibility.Visible;
                }
            }
        }


        private void UploadAnglePicture(object sender, RoutedEventArgs e)
        {
            // Progress is reset before the file checks so a new upload never starts from the
            // previous value.
            this.viewModel.AnglePictureDownloadProgress = 0;
            string anglepicFullPath = GetAnglePicturePath();
            // The PNG is produced from the bundled image only when missing and is reused on later
            // uploads.
            if (!File.Exists(anglepicFullPath))
            {
                CopyAnglePicture();
            }
            IList<Device> devices = viewModel.Devices;
            // An empty device list leaves progress at 0 and does nothing else.
            if (devices.IsNullOrEmpty())
            {
                return;
            }

            // Device type and resolution come from the first listed device and are used for every
            // device in the upload.
            Device masterDevice = devices[0];
            //视频显示和外部资源目录
            DeviceConfig deviceConfig = _appConfig.getByName(masterDevice.getDeviceType());
            
            // The same resolution value is given for both of the first two arguments; the PNG path
            // and its file name are the source.
            TranscodeOptions options = OptionsBuilder.buildTranscodeOptions(deviceConfig.resolution, deviceConfig.resolution, anglepicFullPath, AnglePicture, masterDevice.getDeviceType(),0);

            //删除目录内的无用的转码文件和压缩包
            try
            {
                // Earlier transcode output is cleared first; a failure is logged and the upload
                // continues.
                FileUtils.ClearDirectory(OptionsBuilder.GetTranscodeVideoDir());
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex);
            }

            // Creates the output directory named in the options so the transcoder has somewhere to
            // write after the clear.
            FileUtils.CreateDir(options.baseDire);
            // 转码
            ITranscode transcode = new TranscodeWithFFmpegBinary();
            // The callback drives the rest of the upload; a new transcoder is made per click, so
            // each one carries a single subscription.
            transcode.transCodeCallback += this.onTranscodeCallback;
            // Transcoding runs on a pool thread so the click handler returns at once.
            Task.Run(() =>
            {
                long t1 = DateTime.Now.Millisecond;
                transcode.transcode(options);
                long t2 = DateTime.Now.Millisecond;
            });

        }

        /// <summary>
        /// 视频转码结束后的回调方法
        /// </summary>
        /// <param name="options"></param>
        private void onTranscodeCallback(VideoStateEnum transcodeState, int? progress, TranscodeOptions options)
        {
            // Only VIDEO_UPLOADING is handled; every other state passes through without action.
            switch (transcodeState)
            {
                case VideoStateEnum.VIDEO_UPLOADING:

                    //压缩 转码的视频目录
                    string zipName = Utils.GetSampleUUID() + ".zip";
                    // A random zip name keeps uploads apart in the shared base directory; the zip
                    // holds the transcoded target file and its audio file.
                    string zipPath = Path.Combine(options.baseDire,zipName);
                    FileUtils.ZipArchive(zipPath, options.targetPath,options.audioPath);

                    //上传
                    //get video url
                    string videoUrl = HttpHelper.GetDownloadURL(OptionsBuilder.TranscodeVideoRelativeZipPath(options.relativeDir, zipName));
                    // Duration is read from the transcoded target, size from the zip.
                    long timeStamp = FFmpegHelper.GetVideoDurationMilliSecond(options.targetPath);
                    long fileLength = FileUtils.GetFizeSize(zipPath);
                    String name = options.videoName;
                    IList<Device> devices = viewModel.Devices;
                    // Replaced before any upload starts so UpdateProgress averages only this
                    // batch.
                    uploadList = new List<DeviceUploadModel>();
                    foreach (Device device in devices)
                    {

                        // Each device gets its own UploadModel with the same URL, name, duration
                        // and size; the device count is passed so reports can divide by the batch
                        // size.
                        UploadModel uploadModel = new UploadModel(1,
                        1,
                        1,
                        1,
                        "", name,
                        devices.Count,
                        "")
                        {
                            Url = videoUrl,
                            ZipName= zipName,
                            Time = timeStamp,
                            Size = fileLength
                        };
                        DeviceUploadModel deviceUploadModel = new DeviceUploadModel(device, DeviceUploadProgressEvent, uploadModel);
                        uploadList.Add(deviceUploadModel);
                        // Uploads are started one after another in this loop; how each proceeds is
                        // up to DeviceUploadModel.
                        deviceUploadModel.Upload();
                    }
                    break;
            }
        }

       


        /// <summary>
        /// 批量发送状态事件
        /// </summary>
        private void DeviceUploadProgressEvent(int? progress, int downloadState, UploadModel uploadModel)
        {
            // Every download state, including unlisted ones, leads to the same recomputation, so
            // the switch does not change the result.
            lock (_uploadProgressLock)
            {
                switch (downloadState)
                {
                    case DownloadState.downloadComplete:
                        UpdateProgress(uploadModel.TotalCount);
                        break;
                    case DownloadState.downloadTimeOut:
                        UpdateProgress(uploadModel.TotalCount);
                        break;
                    case DownloadState.downloadStartSuccess:
                        UpdateProgress(uploadModel.TotalCount);
                        break;
                    case DownloadState.uploadIng:
                        UpdateProgress(uploadModel.TotalCount);
                        break;
                    case DownloadState.downloading:
                        UpdateProgress(uploadModel.TotalCount);
                        break;
                    case DownloadState.uploadComplete:
                        UpdateProgress(uploadModel.TotalCount);
                        break;
                    default:
                        UpdateProgress(uploadModel.TotalCount);
                        break;
                   
                }
            }
        }

        private void UpdateProgress(int total)
        {
            // Averages UploadProgress over the batch and truncates. Example: three devices at 100,
            // 50 and 0 give 150 / 3 = 50; two at 33 and 34 give 33.5, shown as 33.
            double d = 0.0;
            foreach(var uploadModel in uploadList)
            {
                d += uploadModel.UploadProgress;
            }
            // total is the device count from the UploadModel; it is at least 1 whenever a report
            // exists, because models are only created inside a loop over the devices.
            d = d * 1.0 / total;
            int p =(int)d;
            viewModel.AnglePictureDownloadProgress = p;
        }

        private void CopyAnglePicture()
        {
            
            // Loads the bundled JPG named by AnglePictureSrc through its full resource path.
            Uri uri = new Uri(ResourceHelper.GetResourceFullPath(Path.Combine("resources", AnglePictureSrc)));
            BitmapImage background = new BitmapImage();
            background.BeginInit();
            background.UriSource = uri;
            background.EndInit();
            // Re-encodes to PNG so the written file matches the .png name in AnglePicture.
            BitmapEncoder encoder = new PngBitmapEncoder();
            WriteableBitmap wb = new WriteableBitmap(background);
            encoder.Frames.Add(BitmapFrame.Create(wb));

            // FileMode.Create overwrites any existing file at the target path.
            using (var fileStream = new System.IO.FileStream(GetAnglePicturePath(), System.IO.FileMode.Create))
            {
                encoder.Save(fileStream);
            }
        }

        public string GetAnglePicturePath()
        {
            // Creates the Assets folder under the application base directory on every call, so
            // callers can write to the returned path at once.
            string resDire = Path.Combine(FileUtils.GetAppDomainBaseDire(), "Assets");
            FileUtils.CreateDir(resDire);
            return Path.Combine(resDire, AnglePicture);
        }


        /// <summary>
        /// 删除 一个设备
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteDevice(object sender, RoutedEventArgs e)
        {
            // Removes only the last entry from the shown list; no command is sent and the pool is
            // unchanged. An empty list is left alone.
            if (viewModel.Devices.Count() > 0)
            {
                int index = viewModel.Devices.Count() - 1;
                viewModel.Devices.RemoveAt(index);
            }

        }

        // 增加 角度
        private void AddAngle(object sender, RoutedEventArgs e)
        {
            // Sets the slider to a fixed 100 rather than stepping; DeleteAngle sets a fixed 50.
            this.slider_angle.Value = 100;
        }
        // 减少角度
        private void DeleteAngle(object sender, RoutedEventArgs e)
        {
            this.slider_angle.Value = 50;
        }

        /// <summary>
        /// 显示角度调节滑动条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAngleClick(object sender, RoutedEventArgs e)
        {
            // Each of these buttons shows its slider and schedules the auto-hide check.
            setCurrentSlider(slider_angle); 
        }

        private void OnAngleClick2(object sender, RoutedEventArgs e)
        {
            setCurrentSlider(slider_angle2);
        }

        private void OnAgleSliderPreviewKeyUp(object sender, KeyEventArgs e)
        {
                // Key release and drag completion both send the slider's current value.
                changAngle();
        }

        private void OnAngleDrapCompleted(object sender, RoutedEventArgs e)
        {
            changAngle();
        }

        private void changAngle()
        {
            CurrentDevice = this.DeviceListView.SelectedItem as Device;
            // The slider value is truncated to an int. Example: 45.8 sends 45.
            int angle = (int)this.slider_angle.Value;
            SettingModel setting = CurrentDevice?.setting;
            if (setting != null)
            {
                // The local setting is updated at once, so later reads of setting see the new
                // angle before the device reports back.
                setting.angle = angle;
            }
            // Sent even when setting is null; only the local update depends on it.
            CurrentDevice?.cmdHelper?.adjustAngle(angle);
        }

        private void OnLightClick(object sender, RoutedEventArgs e)
        {
            setCurrentSlider(slider_light);
        }

        private void OnLightSliderPreviewKeyUp(object sender, KeyEventArgs e)
        {
                changLight();
        }

        private void OnLightDrapCompleted(object sender, RoutedEventArgs e)
        {
            changLight();
        }

        private void changLight()
        {
            CurrentDevice = this.DeviceListView.SelectedItem as Device;
            // Same steps as changAngle, applied to the light slider and adjustLight.
            int light = (int)this.slider_light.Value;
            SettingModel setting = CurrentDevice?.setting;
            if (setting != null)
            {
                setting.light = light;
            }
            CurrentDevice?.cmdHelper.adjustLight(light);
        }

        /// <summary>
        /// 音量滑动条调节完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVolDrapCompleted(object sender, RoutedEventArgs e)
        {
            changVol();

        }
        private void changVol()
        {
            CurrentDevice = this.DeviceListView.SelectedItem as Device;
            // Same pattern for volume: the truncated slider value is stored in the setting and
            // sent with adjustVol.
            int volRange = (int)this.slider_volume.Value;
            SettingModel setting = CurrentDevice?.setting;
            if (setting != null)
            {
                setting.vol = volRange;
            }
            CurrentDevice?.cmdHelper.adjustVol(volRange);
        }

        private void OnVolumeClick(object sender, RoutedEventArgs e)
        {
            setCurrentSlider(slider_volume);
        }

        private void SliderOnMouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving clears the hover flag and schedules a new hide check, since the earlier one
            // may already have run while the slider was hovered.
            IsSliderFocused = false;
            ScheduleExecutor.execute(SliderTimeOur, null, viewModel.SliderTimeOutTime, 0);
        }

        private void SliderOnMouseEnter(object sender, MouseEventArgs e)
        {
            // While true, SliderTimeOur leaves the slider open and SetSetting skips view model
            // updates.
            IsSliderFocused = true;
        }

         

        #endregion

        #region  下边滚动条 播放列表

        /// <summary>
        /// 播放列表添加拖拽特效
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridRow_DragLeave(object sender, DragEventArgs e)
        {

        }

        private void DataGridRow_DragEnter(object sender, DragEventArgs e)
        {
            // Scrolls the grid while dragging over rows: moving down brings the next row into
            // view, moving up the previous one.
            if (sender is DataGridRow)
            {
                DataGridRow row = (DataGridRow)sender;
                var curRowIndex = this.dataGrid.Items.IndexOf(row.DataContext);
                // The first and last rows are skipped, which also keeps curRowIndex plus or minus
                // 1 inside the item range.
                if (curRowIndex == 0)
                {
                    return;
                }
                if (curRowIndex == this.dataGrid.Items.Count - 1)
                {
                    return;
                }

                // The position is relative to the entered row and previousMousePos holds the point
                // from the last row entered, so relativeX is a vertical difference between
                // row-relative points; zero scrolls nothing.
                Point position = e.GetPosition(row);
                double relativeX = position.Y - previousMousePos.Y;

                if (relativeX > 0)
                {
                    this.dataGrid.ScrollIntoView(this.dataGrid.Items[curRowIndex + 1]);
                }
                else if (relativeX < 0)
                {
                    this.dataGrid.ScrollIntoView(this.dataGrid.Items[curRowIndex - 1]);
                }
                previousMousePos = position;
            }
        }

        private void DataGridRow_Drop(object sender, DragEventArgs e)
        {
            // The row dropped on gives the target; the dragged PlayListModel comes from the drag
            // data.
            PlayListModel target = ((DataGridRow)sender).DataContext as PlayListModel;

            PlayListModel source = e.Data.GetData(typeof(PlayListModel)) as PlayListModel;

            int curIndex = this.dataGrid.Items.IndexOf(target);
            int sourceIndex = this.dataGrid.Items.IndexOf(source);

            // Dropping an item on itself, or with either item not in the grid, does nothing.
            if (curIndex != sourceIndex && curIndex >= 0 && sourceIndex >= 0)

            {
                //端板的移动
                viewModel.PlayLists.Remove(source);
                // After the source is removed, inserting at the target's old index puts the source
                // where the target was. Example: in A B C D E F, dragging B onto E gives A C D E B
                // F; dragging E onto B gives A E B C D F.
                viewModel.PlayLists.Insert(curIndex, source);

                CurrentDevice = this.DeviceListView.SelectedItem as Device;
                // The device is sent the original source and target indexes, the same move applied
                // locally.
                CurrentDevice?.cmdHelper?.adjustPlayList(sourceIndex, curIndex);
            }
        }

        private void DataGridRow_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            //改变鼠标自己
            Mouse.OverrideCursor = Cursors.SizeAll;
            // Custom cursor during the drag; DataGridRow_MouseMove removes the override after
            // DoDragDrop returns.
            e.UseDefaultCursors = false;
            e.Handled = true;
        }

        /// <summary>
        /// 鼠标移动暂停点击执行的方法。
        /// 支持topButton 的隐藏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridRow_MouseMove(object sender, MouseEventArgs e)
        {
            // The row is found from the Image that raised the event, and a drag starts only while
            // the left button is down.
            DataGridRow dgRow = CsVisualTreeHelper.FindVisualParent<DataGridRow>(sender as Image);
            if (dgRow != null && e.LeftButton == MouseButtonState.Pressed)
            {
                // 运行拖拽
                DragDrop.DoDragDrop(dgRow, dgRow.Item, DragDropEffects.Move);
                Mouse.OverrideCursor = null;
            }
        }
        private void DataGridRow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down scroll the grid one line; the key event is not marked handled.
            switch (e.Key)
            {
                case Key.Up:
                    ScrollLine(false);


                    break;
                case Key.Down:
                    ScrollLine(true);



                    break;
                default:
                    break;
            }


        }

        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel event scrolls one line whatever the size of Delta, and a Delta of 0
            // scrolls down; marking it handled stops the default wheel scrolling.
            if (e.Delta > 0)//上
            {
                ScrollLine(false);

            }
            else//下
            {
                ScrollLine(true);
            }
            e.Handled = true;
        }

        private void ScrollLine(bool IsDown)
        {
            // Uses the first ScrollViewer inside the grid; without one the call does nothing.
            ScrollViewer sc = CsVisualTreeHelper.FindVisualChild<ScrollViewer>(dataGrid);

            if (sc == null)
            {
                return;
            }

            if (IsDown)
            {
                sc.LineDown();
                return;
            }

            sc.LineUp();
        }

        #endregion

        #region 左边 点击和退出按钮

        private void OnRunSwitchChecked(object sender, RoutedEventArgs e)
        {
            
            // Checked and Unchecked send turn on and turn off directly; RunSwitchClick instead
            // decides from viewModel.RunSwitch.
            CurrentDevice = this.DeviceListView.SelectedItem as Device;
            CurrentDevice?.cmdHelper?.turnOnDevice();
        }

        private void OnRunSwitchUnChecked(object sender, RoutedEventArgs e)
        {
            CurrentDevice = this.DeviceListView.SelectedItem as Device;
            CurrentDevice?.cmdHelper?.turnOffDevice();
        }

        private void RunSwitchClick(object sender, RoutedEventArgs e)
        {
            CurrentDevice = this.DeviceListView.SelectedItem as Device;
            // True sends turn off and false sends turn on, the opposite of the bound value at the
            // time of the click.
            if (viewModel.RunSwitch)
            {
                CurrentDevice?.cmdHelper?.turnOffDevice();
            }
            else
            {
                CurrentDevice?.cmdHelper?.turnOnDevice();
            }
        }
        #endregion



        #region 矩阵模块  

        // 跳转到矩阵界面
        public void NavToPageMatrix(object sender, RoutedEventArgs e)
        {
            // A null selection navigates with a null id.
            MatrixModel matrixModel = (MatrixModel)this.MatrixComboBox.SelectedItem;
            this.NavigationService.Navigate(new PageMatrix(matrixModel?.MatrixId));
        }


        #endregion

        #region  内层调试按钮点击 ，需要过滤主机一致的
        //呼吸灯 作用
        private void BreathLightClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            // This sends the opposite of the last reported breath flag, and nothing before the
            // device has sent its setting. The local setting is not changed here.
            if (this.CurrentDevice?.setting == null)
            {
                return;
            }
            this.CurrentDevice?.cmdHelper?.setBreathingLight(this.CurrentDevice.setting.breath == DeviceConstants.BreathLightClose ? DeviceConstants.BreathLightOpen : DeviceConstants.BreathLightClose);
        }

        //自动启动
        private void AutoStartClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice?.setting == null)
            {
                return;
            }
            // autoStart 0 becomes 1 and any other value 0; nothing is sent until the device has
            // reported its setting.
            this.CurrentDevice?.cmdHelper?.setAutoStart(this.CurrentDevice.setting.autoStart == 0 ? 1 : 0);
        }

        /// <summary>
        /// 播放界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayPreviewClick(object sender, RoutedEventArgs e)
        {
            CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (CurrentDevice == null)
            {
                return;
            }
            // CurrentPlaySong is used as a list index. Example: index 3 sends 2; index 0 or below
            // wraps to the last entry, count - 1; an empty list sends nothing.
            int index = CurrentDevice.CurrentPlaySong;
            if (index <= 0)
            {
                //已经是第一部了
                //跳转至末尾
                List<PlayListModel> playLists = CurrentDevice.playList;
                if (playLists.Count > 0)
                {
                    CurrentDevice?.cmdHelper?.changeSong((playLists.Count - 1));
                }
            }
            else
            {
                CurrentDevice?.cmdHelper?.changeSong((index - 1));
            }
        }

        private void PlayNextClick(object sender, RoutedEventArgs e)
        {
            CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (CurrentDevice == null)
            {
                return;
            }
            int index = CurrentDevice.CurrentPlaySong;
            IList<PlayListModel> playLists = CurrentDevice.playList;
            // Example: with 5 entries, index 4 wraps to 0 and index 2 sends 3. With an empty list
            // and index 0, 0 + 1 >= 0 also sends 0.
            if (index + 1 >= playLists.Count())
            {
                //已经是最后一部了
                //跳转至开头
                CurrentDevice?.cmdHelper?.changeSong((0));
            }
            else
            {
                CurrentDevice?.cmdHelper?.changeSong((index + 1));
            }
        }
        /// <summary>
        /// 播放或者暂停
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayPauseClick(object sender, RoutedEventArgs e)
        {
            CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (CurrentDevice == null)
            {
                return;
            }
            int index = CurrentDevice.CurrentPlaySong;
            CurrentDevice?.cmdHelper?.pausePlay(index);
            // The one-second pause comes before currentSong is requested and runs on the UI
            // thread, so the page does not respond during it.
            Thread.Sleep(1000);
            CurrentDevice?.cmdHelper?.currentSong();
        }

        /// <summary>
        /// 删除播放列表项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void DeletePlayListClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            // The row comes from the clicked button's visual parents; a button outside a row ends
            // the handler.
            DataGridRow dgRow = CsVisualTreeHelper.FindVisualParent<DataGridRow>((sender as Button));
            if (dgRow == null)
            {
                return;
            }
            PlayListModel data = dgRow.DataContext as PlayListModel;

            //处于多设备中 
            // device  所有设备
            //singleDevice 单设备
            Boolean IsDeviceMoreThanOne = !this.CurrentDevice.IsSingleDevice;
            
            // For a device that is not single, the delete-all checkbox starts checked and enabled.
            string msg = (string)ResourceHelper.FindResource("string_msg_delete");
            string checkBoxmsg = (string)ResourceHelper.FindResource("string_deleteAll");

            var view = new DialogMessage
            {
                DataContext = new DialogMessageViewModel
                {
                    Msg = msg,
                    IsCheckBoxChecked = IsDeviceMoreThanOne,
                    IsEnableCheckedBox = IsDeviceMoreThanOne ,
                    CheckBoxMsg = checkBoxmsg
                }
            };

            //show the dialog
            object result = await DialogHost.Show(view, null, null);
            // For a single device the checkbox starts unchecked and is disabled, so the delete
            // goes to that device alone.
            if (result != null && (bool)result)
            {
                //视频模型
                DialogMessageViewModel model = view.DataContext as DialogMessageViewModel;

                // Entries are named to the device by their sort value, not by their row position.
                int[] sorts = new int[] { data.sort };
                // Checked sends the delete to every listed device; the single case reads the
                // selection again because it may have changed while the dialog was open.
                if (model.IsCheckBoxChecked)
                {
                    //全部删除
                    foreach (var d in viewModel.Devices)
                    {
                        d?.cmdHelper?.deletePlayList(sorts);
                    }
                }
                else
                {
                    this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
                    this.CurrentDevice?.cmdHelper?.deletePlayList(sorts);
                }


            }
           
        }
       

        /// <summary>
        /// 编辑播放列表的命名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void EditePlayListClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            DataGridRow dgRow = CsVisualTreeHelper.FindVisualParent<DataGridRow>((sender as Button));
            PlayListModel data = dgRow.DataContext as PlayListModel;

            // Same checkbox defaults as the delete dialog; NewName and OldName both start from the
            // current name without suffix.
            Boolean IsDeviceMoreThanOne = !this.CurrentDevice.IsSingleDevice;
            Boolean isC = !this.CurrentDevice.IsSingleDevice;
            //新的名称
            String newName = null;
            String oldName = null;
            int? from = null;
            int? to = null;

            var view = new DialogEditName
            {
                DataContext = new DialogEditSortNameViewModel
                {
                    IsCheckBoxChecked = isC,
                    IsEnableCheckedBox = IsDeviceMoreThanOne ,
                    NewName = data.VideoNameWithoutSuffix,
                    OldName = data.VideoNameWithoutSuffix,
                    From = data.index,
                    To = data.index
                }
            };

            object result = await DialogHost.Show(view, null, null);

            if (result != null && (bool)result)
            {
               
                var model = view.DataContext as DialogEditSortNameViewModel;
                // The dialog model holds the edited name; OldName is the name the dialog opened
                // with.
                newName = model.NewName;
                oldName = model.OldName;
                from = model.From;
                to = model.To;

               
                if (model.IsCheckBoxChecked)
                {
                    // Each device's rename runs on its own pool thread; the closure captures the
                    // foreach variable, which in C# is a fresh variable per iteration.
                    foreach (var device in viewModel.Devices)
                    {
                        //重命名
                        ThreadPoolUtils.execut(delegate
                        {
                            // An empty or unchanged name sends nothing; otherwise the suffix is
                            // restored and the entry with data.sort is renamed.
                            if (!String.IsNullOrEmpty(newName))
                            {
                                if (!newName.Equals(oldName))
                                {
                                    String str = Utils.GetVideoNameWithSuffix(newName);
                                    device?.cmdHelper?.renamePlayList(data.sort, str);
                                }
                               
                            }

                        });
                    }
                }
                else
                {
                    if (!String.IsNullOrEmpty(newName))
                    {

                        if (!newName.Equals(oldName))
                        {
                            String str = Utils.GetVideoNameWithSuffix(newName);
                            this.CurrentDevice?.cmdHelper?.renamePlayList(data.sort, str);
                        }
                        
                    }

                }


            }
        }

        /// <summary>
        /// 播放列表的开关
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TogglePlayListClick(object sender, RoutedEventArgs e)
        {
            DataGridRow dgRow = CsVisualTreeHelper.FindVisualParent<DataGridRow>((sender as Button));
            PlayListModel data = dgRow.DataContext as PlayListModel;
             List<PlayListModel> pls= new List<PlayListModel>();
            // Status 0 becomes 1 and any other value 0; only sort and status are filled in the
            // model that is sent.
            int status =data.status==0?1:0;

            pls.Add(new PlayListModel
            {
                sort = data.sort,
                status = status
            });

            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            // Only the selected device is toggled, unlike delete, rename and sort, which can reach
            // every listed device.
            this.CurrentDevice?.cmdHelper?.togglePlayList(pls);
        }

        private void PlayListCountChange(object sender, RoutedEventArgs e)
        {
             this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
             try
             {
                TextBox t = (TextBox)sender;
                // Non-numeric text makes Int32.Parse throw, which is caught below, so nothing is
                // sent; an unchanged count sends nothing either.
                int count = Int32.Parse(t.Text);
                DataGridRow dgRow = CsVisualTreeHelper.FindVisualParent<DataGridRow>(t);
                PlayListModel data = dgRow.DataContext as PlayListModel;

                if (count == data.count)
                {
                    return;
                }

                this.CurrentDevice?.cmdHelper?.setPlayCount(data.sort, count);

             }
             catch (Exception ex)
             {

             }
            
        }

        #endregion

        #region 播放列表 模式

        /// <summary>
        /// 播放模式点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayModeClick(object sender, RoutedEventArgs e)
        {

            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            SettingModel setting = this.CurrentDevice.setting;
            // Moves to the next mode by adding 1 and wraps past PlayModeSingle back to
            // PlayModeLoop; without a reported setting it sends PlayModeLoop.
            int playMode = setting == null ? DeviceConstants.PlayModeLoop : setting.playMode + 1;
            if (playMode > DeviceConstants.PlayModeSingle)
            {
                playMode = DeviceConstants.PlayModeLoop;
            }
            CurrentDevice?.cmdHelper?.setPlayModel(playMode);
        }
        #endregion


        


        //切换背景色 
        private void ColorClick(object sender, RoutedEventArgs e)
        {
            
            // Uses the cached CurrentDevice without reading the list selection again.
            if (CurrentDevice == null)
            {
                return;
            }

            ObservableCollection<Device> devices = viewModel.Devices;
            // Color 0 becomes 1 and anything else 0. Example: a current Color of 0 sends "1" to
            // every listed device.
            int color= this.CurrentDevice.Color == 0 ?1:0;
            foreach (Device device in devices)
            {
                // Every device is sent the selected device's type name, not its own.
                string name = CurrentDevice.getDeviceType();
                device.cmdHelper?.setTone(name, color + "");
            }

        }

        /// <summary>
        /// 图片上移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageUpClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            // Image moves go to the selected device only.
            this.CurrentDevice.cmdHelper?.imgMoveUp();
             
        }
        /// <summary>
        /// 图片右移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageRightClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            this.CurrentDevice.cmdHelper?.imgMoveRight();
        }

        /// <summary>
        /// 图片下移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageDownClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            this.CurrentDevice.cmdHelper?.imgMoveDown();
        }

        /// <summary>
        /// 图片左移
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageLeftClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            this.CurrentDevice.cmdHelper?.imgMoveLeft();
        }


        /// <summary>
        /// 图片居中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ImageCenterClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            this.CurrentDevice.cmdHelper?.imgMoveCenter();
        }

        /// <summary>
        /// 螺丝电机的开关
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetSpeed(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            if (this.CurrentDevice.setting == null)
            {
                return;
            }
            // Speed changes are refused while the device runs, and within 30 seconds of the last
            // accepted change on that device; SetSpeedMilliseconds holds seconds from
            // LocalTimestampSecond. Example: accepted at second 1000, a click at 1025 gives 25 <=
            // 30 and is blocked, one at 1031 is sent.
            if (this.CurrentDevice.setting.runing == DeviceConstants.DeviceRunning)
            {
                DialogHelper.ShowInfo("string_msg_StopDeviceSetSpeed");
                return;
            }
            //获取当前时间（秒）
            long t = Utils.LocalTimestampSecond();
            //假如上一次操作时间小于30s，屏蔽继续点击
            if (t - this.CurrentDevice.SetSpeedMilliseconds <= 30)
            {
                //提示
                DialogHelper.ShowInfo("string_msg_StopDeviceSetSpeedOften");
                //屏蔽
                return;
            }
            //记录上次操作设备时间
            this.CurrentDevice.SetSpeedMilliseconds = t;
            // Speed 1 requests 2; any other value requests 1.
            int flag = this.CurrentDevice.Speed == 1 ? 2 : 1;
            this.CurrentDevice.cmdHelper?.setElectricMotorSpeed(flag);

        }

        /// <summary>
        /// 选择播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            DataGridRow dgRow = CsVisualTreeHelper.FindVisualParent<DataGridRow>((Button)sender);
            PlayListModel item = dgRow.DataContext as PlayListModel;
            // Plays the double-clicked entry by its sort value.
            this.CurrentDevice?.cmdHelper?.changeSong(item.sort);
        }

        /// <summary>
        /// 点触按钮角度缩小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAngleReduceClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            // Steps from the slider's value rather than from the setting; going below 0 returns
            // without sending. Example: 0 - 1 = -1 is ignored.
            int angle = (int)this.slider_angle.Value - 1;
            SettingModel setting = CurrentDevice?.setting;
            if(angle<0)
            {
                return;
            }
            if (setting != null)
            {
                setting.angle = angle;
            }
            // viewModel.Angle is set as well, since here the change does not come from the slider.
            viewModel.Angle = angle;
            CurrentDevice?.cmdHelper?.adjustAngle(angle);
        }

        private void OnAngleAddClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            // Upper bound is 360. Example: slider at 360 gives 361, which is ignored; 359 sends
            // 360.
            int angle = (int)this.slider_angle.Value + 1;
            SettingModel setting = CurrentDevice?.setting;
            if (angle > 360)
            {
                return;
            }
            if (setting != null)
            {
                setting.angle = angle;
            }
            viewModel.Angle = angle;
            CurrentDevice?.cmdHelper?.adjustAngle(angle);
        }

        private void Refresh(object sender, RoutedEventArgs e)
        {
            // Asks ConnectPool to refresh its devices.
            ConnectPool.getInstance().Refresh();
        }

        private void ToPageCut(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new PageCropOnline());

        }

        private void ToPageUpload(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            // Only the device number is passed to the upload page.
            this.NavigationService.Navigate(new PageUpload(this.CurrentDevice.DeviceNo));

        }

        /// <summary>
        /// 选择播放矩阵
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MatrixSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb =(ComboBox) sender;
            // A null selection clears the stored matrix id, otherwise the chosen id is stored;
            // both cases rebuild the device list.
            if (cb.SelectedItem == null)
            {
                
                CsDomain.SetMatrixId(null);
                FindMatrixAsync();
                return;
            }
            CsDomain.SetMatrixId(((MatrixModel)cb.SelectedItem).MatrixId);
            FindMatrixAsync();
            

        }

        private void ClearSelectedMatrix(object sender, RoutedEventArgs e)
        {
            // Clearing index and item empties the selection, which raises the combo box's
            // selection change when something was selected.
            this.MatrixComboBox.SelectedIndex = -1;
            this.MatrixComboBox.SelectedItem = null;

        }
          

        private void RefreshPlayListSetting_Click(object sender, RoutedEventArgs e)
        {
            // Sends the same request sequence as selecting the device.
            this.GetData2();

        }




        /// <summary>
        /// 编辑播放列表的排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayListSortChange(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            try
            {
                TextBox t = (TextBox)sender;
                int newSort = Int32.Parse(t.Text);
                DataGridRow dgRow = CsVisualTreeHelper.FindVisualParent<DataGridRow>(t);
                PlayListModel data = dgRow.DataContext as PlayListModel;
                // The text is 1-based and sort is 0-based. Example: typing 3 for an entry with
                // sort 1 gives newSort 2 and sends adjustPlayList(1, 2) to every listed device.
                newSort = newSort - 1;
                if (newSort == data.sort)
                {
                    // Re-fetching the play list restores the shown value when the position is
                    // unchanged.
                    this.CurrentDevice?.cmdHelper?.getPlayList();
                    return;
                }
              

                foreach (var device in viewModel.Devices)
                {
                    //调整排序
                    ThreadPoolUtils.execut(delegate
                    {
                        device?.cmdHelper?.adjustPlayList(data.sort, newSort);
                    });
                }
               
               

            }
            catch (Exception ex)
            {
                // A parse or lookup failure re-fetches the play list so the cell shows the
                // device's value again.
                this.CurrentDevice?.cmdHelper?.getPlayList();
            }
        }


        /// <summary>
        /// 排序 播放列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void SortPlayListClick(object sender, RoutedEventArgs e)
        {
            this.CurrentDevice = this.DeviceListView.SelectedItem as Device;
            if (this.CurrentDevice == null)
            {
                return;
            }
            DataGridRow dgRow = CsVisualTreeHelper.FindVisualParent<DataGridRow>((sender as Button));
            PlayListModel data = dgRow.DataContext as PlayListModel;

            Boolean IsDeviceMoreThanOne = !this.CurrentDevice.IsSingleDevice;
            Boolean isC = !this.CurrentDevice.IsSingleDevice;
           
            int? from = null;
            int? to = null;

            var view = new DialogEditSort
            {
                DataContext = new DialogEditSortNameViewModel
                {
                    IsCheckBoxChecked = isC,
                    IsEnableCheckedBox = IsDeviceMoreThanOne,
                    NewName = data.VideoNameWithoutSuffix,
                    From = data.index,
                    To = data.index
                }
            };

            object result = await DialogHost.Show(view, null, null);

            if (result != null && (bool)result)
            {
                var model = view.DataContext as DialogEditSortNameViewModel;
            
                // From and To start at data.index and To is 1-based. Example: To 5 with From 2
                // sends adjustPlayList(data.sort, 4); a To equal to From, null or below 1 sends
                // nothing.
                from = model.From;
                to = model.To;

                if (model.IsCheckBoxChecked)
                {
                    foreach (var device in viewModel.Devices)
                    {
                        // Each device's move runs on its own pool thread, with the same condition
                        // as the single-device branch.
                        ThreadPoolUtils.execut(delegate
                        {

                            //端板排序
                            if (to != from && to != null && to - 1 >= 0)
                            {
                                device?.cmdHelper?.adjustPlayList(data.sort, (int)(to- 1));
                            }
                       
                        });
                    }
                }
                else
                {
                    //端板排序
                    if (to != from && to != null && to - 1 >= 0)
                    {
                        this.CurrentDevice?.cmdHelper?.adjustPlayList(data.sort, (int)(to - 1));
                    }

                }
            }
        }

       
        
    }
}
