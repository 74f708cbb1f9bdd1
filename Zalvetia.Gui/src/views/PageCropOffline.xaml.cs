/*
 * Code-behind for a WPF page with two panels: cutting one offline video into a grid of tiles, and
 * extracting audio from several videos into a shared folder of numbered mp3 files. For cutting,
 * the grid size comes from a stored matrix, a synced device or the combo boxes, and GenerateMatrix
 * lays out the tiles. SelectFile makes a thumbnail that ShowPreviewImage scales over the grid.
 * CropClick runs DoCrop on a worker thread, which hands CropOptions to an ITranscode and turns its
 * callbacks into progress, log lines and green tile borders. For audio, every mp3 name starts with
 * a numeric prefix and an underscore; GetStartIndex, RefreshAudioList, drag-and-drop reordering
 * and renaming all parse or rewrite that prefix to keep the list ordered.
 */
using Castle.Core.Internal;
using Cs.Common;
using Zalvetia.Core.connectivity;
using Zalvetia.Core.constants;
using Zalvetia.Core.service;
using Zalvetia.Core.services;
using Zalvetia.FFmpeg;
using Zalvetia.Gui.db;
using Zalvetia.Gui.Domain;
using Zalvetia.Gui.Event;
using Zalvetia.Gui.helper;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static Zalvetia.FFmpeg.ITranscode;

namespace Zalvetia.Gui.views
{
    /// <summary>
    /// PageCropOffline.xaml 的交互逻辑
    /// </summary>
    public partial class PageCropOffline : Page
    {
        private ILogger logger = LogHelper.getLogger();
        private PageCropOfflineViewModel viewModel;
        private IAppConfig _appConfig;
        private ITranscode transcode;
        /// <summary>
        /// Localized texts are cached in fields so background work can use them without resource
        /// lookups, and OnLanguageChange reloads them.
        /// </summary>
        string CancelTipsMsg = (string)(ResourceHelper.FindResource("string_msg_CancelTips"));
        string CropingMsg = (string)(ResourceHelper.FindResource("string_croping"));
        string CropFailMsg = (string)(ResourceHelper.FindResource("string_cropFail"));
        string CropSuccessMsg = (string)(ResourceHelper.FindResource("string_cropSuccess"));
        private SolidColorBrush ColorWhite = (SolidColorBrush)ResourceHelper.FindResource("color_brush_white");
        private SolidColorBrush ColorGray = (SolidColorBrush)ResourceHelper.FindResource("color_brush_gray");
        private SolidColorBrush ColorBlack = (SolidColorBrush)ResourceHelper.FindResource("color_brush_black");
        /// <summary>
        /// Created in InitViewModel and used there to load the stored matrix for the current matrix
        /// id.
        /// </summary>
        private ICsDbContext _dbContext;
        /// <summary>
        /// Sync group of the current session. ShowMatrix uses it to find a connected device in the
        /// same group when no stored matrix exists.
        /// </summary>
        private int? SyncGroup;
        public string ExtractFailNoAudio = (string)(ResourceHelper.FindResource("string_label_extractFailNoAudio"));
        public string ExtractFail = (string)(ResourceHelper.FindResource("string_label_extractFail"));
        public string ExtractSuccess= (string)(ResourceHelper.FindResource("string_label_extractSuccess"));
        /// <summary>
        /// Last pointer position seen by DataGridRow_DragEnter. The next drag-enter compares
        /// against it to decide the scroll direction.
        /// </summary>
        private Point previousMousePos;

        public PageCropOffline()
        {
            NavigationEvent.PostNavigation("string_pageCut");
            // Runs before InitializeComponent so that viewModel and DataContext already exist
            // while the XAML is built and any handler it wires can fire.
            InitViewModel();
            InitializeComponent();
        }

        private void InitViewModel()
        {
            _appConfig = new CacheAppConfig();
            _dbContext = CsDbFactory.CreateDbContext();
            viewModel = new PageCropOfflineViewModel();
            // The list of supported device types, as given by the config, feeds the device type
            // selector.
            viewModel.DeviceType = _appConfig.GetSupportMatrixList();
            DataContext = viewModel;
            int? matrixId = CsDomain.GetMatrixId();
            SyncGroup = CsDomain.GetSyncGroup();
            // Matrix may come back null. ShowMatrix then falls back to a synced device or leaves
            // the options editable.
            viewModel.Matrix = _dbContext.GetMatrix(matrixId);
        }

        /// <summary>
        /// 页面加载时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed on load and removed in Page_UnLoaded, so the handler is attached only
            // while the page is shown.
            EventService.LanguageChangeEvent += OnLanguageChange;
            ShowMatrix();
        }

        private void Page_UnLoaded(object sender, RoutedEventArgs e)
        {
            EventService.LanguageChangeEvent -= OnLanguageChange;
        }

        private void OnLanguageChange()
        {
            // Reloads every cached text so that messages built later use the newly selected
            // language.
            CancelTipsMsg = (string)(ResourceHelper.FindResource("string_msg_CancelTips"));
            CropingMsg = (string)(ResourceHelper.FindResource("string_croping"));
            CropFailMsg = (string)(ResourceHelper.FindResource("string_cropFail"));
            CropSuccessMsg = (string)(ResourceHelper.FindResource("string_cropSuccess"));
            ExtractFailNoAudio = (string)(ResourceHelper.FindResource("string_label_extractFailNoAudio"));
            ExtractFail = (string)(ResourceHelper.FindResource("string_label_extractFail"));
            ExtractSuccess = (string)(ResourceHelper.FindResource("string_label_extractSuccess"));
        }

        /// <summary>
        /// 显示矩阵
        /// </summary>
        private void ShowMatrix()
        {
            // A device counts only if it shares this page's sync group and that group is not the
            // default sync id, so ungrouped devices never preset the grid.
            List<Device> devices = ConnectPool.getInstance().getDevices();
            Device syncDevice = devices?.FirstOrDefault(d => d.syncId == SyncGroup && d.syncId != DeviceConstants.DefaultSyncId);
            // A stored matrix takes precedence over a synced device. When either exists, its type
            // and size are preselected and the optional controls are locked through
            // EnabledOptional.
            if (viewModel.Matrix != null || syncDevice != null)
            {
                string deviceType;
                int gw;
                int gh;
                if (viewModel.Matrix != null)
                {
                    deviceType = viewModel.Matrix.DeviceType;
                    gw = viewModel.Matrix.Gw;
                    gh = viewModel.Matrix.Gh;
                }
                else
                {
                    deviceType = syncDevice.getDeviceType();
                    gw = syncDevice.gw;
                    gh = syncDevice.gh;
                }
                // Setting SelectedItem in code behaves like a user choice, so any
                // selection-changed handlers bound to these boxes run as well.
                CuttingDeviceType.SelectedItem = deviceType;
                CuttingGwComboBox.SelectedItem = gw;
                CuttingGhComboBox.SelectedItem = gh;
                viewModel.EnabledOptional = false;
            } else
            {
                viewModel.EnabledOptional = true;
            }
        }

        private void Goback(object sender, RoutedEventArgs e)
        {
            NavigationService.GoBack();
        }

        /// <summary>
        /// 点击按钮：显示离线视频切割界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OfflineVideoCropClick(object sender, RoutedEventArgs e)
        {
            // true shows the cutting panels; the audio panel reuses the same method with false.
            SetCurrentActiveBtn2((Button)sender, true);
        }

        /// <summary>
        /// 点击按钮：显示提取音频界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExtractAudioClick(object sender, RoutedEventArgs e)
        {
            SetCurrentActiveBtn2((Button)sender, false);
            // Reads the audio folder off the UI thread. RefreshAudioList posts its UI updates
            // through the Dispatcher.
            Task.Run(() => { RefreshAudioList(); });
        }

        /// <summary>
        /// 设置当前激活按钮及显示的面板
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="isCutPanel"></param>
        private void SetCurrentActiveBtn2(Button btn, bool isCutPanel)
        {
            // Both tab buttons are first reset to white on black, then the clicked one is
            // highlighted, so exactly one looks active.
            OfflineVideoCrop.Background = ColorWhite;
            OfflineVideoCrop.Foreground = ColorBlack;
            ExtractAudio.Background = ColorWhite;
            ExtractAudio.Foreground = ColorBlack;
            btn.Background = ColorGray;
            btn.Foreground = ColorWhite;
            Cut_Panel.Visibility = isCutPanel ? Visibility.Visible : Visibility.Hidden;
            CutMatrixPanel.Visibility = isCutPanel ? Visibility.Visible : Visibility.Hidden;
            ExtractAudio_Grid.Visibility = isCutPanel ? Visibility.Hidden : Visibility.Visible;
            AudioDataGridPanel.Visibility = isCutPanel ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// Width and height changes both rebuild the whole grid, because tile size and count depend
        /// on both.
        /// </summary>
        private void OnCuttingGwSelectChange(object sender, SelectionChangedEventArgs e)
        {
            CuttingGenerateMatrix();
        }

        private void OnCuttingGhSelectChange(object sender, SelectionChangedEventArgs e)
        {
            CuttingGenerateMatrix();
        }

        //选择P65时，layerOverComboBox只能是80
        private void OnCuttingDeviceTypeSelectChange(object sender, SelectionChangedEventArgs e)
        {
            string deviceType = CuttingDeviceType.SelectedItem as string;
            // The type string is compared exactly, so only "P65" locks the overlay at 80. Any
            // other type clears the overlay choice and makes the user pick again.
            if (deviceType.Equals("P65"))
            {
                CuttingLayerOver.SelectedItem = 80;
                CuttingLayerOver.IsEnabled = false;
            } else
            {
                CuttingLayerOver.SelectedItem = null;
                CuttingLayerOver.IsEnabled = true;
            }
            // Any change to the cut settings clears the log and progress, because they no longer
            // match the current settings.
            ClearUploadLog();
        }

        private void OnCuttingOverlayerSelectChange(object sender, SelectionChangedEventArgs e)
        {
            ClearUploadLog();
        }

        private void CuttingGenerateMatrix()
        {
            // The boxes can have no selection, which gives null. GenerateMatrix then only clears
            // the grid.
            int? GW = CuttingGwComboBox.SelectedItem as int?;
            int? GH = CuttingGhComboBox.SelectedItem as int?;
            // Display mode codes shared with DoCrop and ShowPreviewImage: 0 is Full, 1 is
            // Adaption, 2 is Stretch. With no radio checked, 0 is used.
            int imageRatio = 0;
            if(Full_Radio.IsChecked == true)
            {
                imageRatio = 0;
            }
            else if(Adaption_Radio.IsChecked == true)
            {
                imageRatio = 1;
            }
            else if(Stretch_Radio.IsChecked == true)
            {
                imageRatio = 2;
            }
            GenerateMatrix(GW, GH, viewModel.ThumbnailPath, imageRatio);
        }

        /// <summary>
        /// 根据选择的矩阵大小生成矩阵列表
        /// </summary>
        /// <param name="GW"></param>
        /// <param name="GH"></param>
        /// <param name="imagePath"></param>
        /// <param name="imageRatio"></param>
        private void GenerateMatrix(int? GW, int? GH, string imagePath, int imageRatio)
        {
            //清除日志
            ClearUploadLog();
            //显示矩阵
            Dispatcher.Invoke(() => {
                // The tiles and the preview are cleared before validation, so an invalid or
                // oversized size leaves an empty grid.
                viewModel.MatrixDeviceList = new ObservableCollection<DeviceModel>();
                PreviewImage.Source = null;
            });
            if (GW == null || GH == null)
            {
                return;
            }
            int gw = (int)GW;
            int gh = (int)GH;
            // Compares the tile count, not a side length. For example, 10 by 10 gives 100, which
            // is rejected if MaxMatrixSize is smaller.
            if (gw * gh > viewModel.MaxMatrixSize)
            {
                DialogHelper.ShowInfo("string_msg_MatrixOverMax");
                return;
            }

            // The tile size is the largest square that fits the border in both directions, limited
            // to MinSize through MaxSize. For a 600 by 400 border and a 3 by 2 grid: 600/3 = 200,
            // 400/2 = 200, so 200 before clamping. The integer division rounds down.
            int containerWidth = (int)CuttingMatrixBorder.ActualWidth;
            int containerHeight = (int)CuttingMatrixBorder.ActualHeight;
            int XDeviceSize = containerWidth/gw;
            int YDeviceSize = containerHeight/gh;
            int deviceSize = Math.Min(XDeviceSize, YDeviceSize);
            // When MinSize wins over a fit that is too small, the grid can extend beyond the
            // border.
            if (deviceSize > viewModel.MaxSize)
            {
                deviceSize = viewModel.MaxSize;
            }
            if (deviceSize < viewModel.MinSize)
            {
                deviceSize = viewModel.MinSize;
            }
            viewModel.DeviceSize = deviceSize;
            // Half the tile size, after integer division, is passed to CalcOffset. Doubled and
            // rounded to two decimals, that gives offsetPix.
            int width = deviceSize / 2;
            double offextRatio = 2 * FFmpegHelper.CalcOffset(width);
            double offsetPix = Math.Round(offextRatio, 2);
            // The negative item margin pulls each tile offsetPix into its neighbour, and the equal
            // positive panel margin moves the whole block back. MatrixWidth subtracts one offset
            // per column, so a 3-column row of 200px tiles is 600 - 3 * offsetPix wide.
            viewModel.ItemMargin = new Thickness(-offsetPix, -offsetPix, 0, 0);
            viewModel.WrapPannelMargin = new Thickness(offsetPix, offsetPix, 0, 0);
            viewModel.MatrixWidth = (double)viewModel.DeviceSize * gw - gw * offsetPix;
            // The tile models are built off the UI thread and handed back through the Dispatcher,
            // where the preview is also redrawn with the new DeviceSize.
            Task.Run(() => {
                IList<DeviceModel> matrixDeviceList = new List<DeviceModel>();
                int index = 1;
                // Row-major numbering starting at 1. In a 3 by 2 grid, row 1 holds indexes 1 to 3
                // and row 2 holds 4 to 6. PositionW is the column and PositionH is the row;
                // CropCallback looks tiles up by these.
                for (int row = 1; row <= gh; row++)
                {
                    for (int column = 1; column <= gw; column++)
                    {
                        matrixDeviceList.Add(new DeviceModel
                        {
                            Gw = gw,
                            Gh = gh,
                            PositionW = column,
                            PositionH = row,
                            Index = index,
                            BorderSolidColorBrush = (SolidColorBrush)ResourceHelper.FindResource("color_brush_white")
                        });
                        index++;
                    }
                }
                Dispatcher.Invoke(() => {
                    viewModel.MatrixDeviceList = new ObservableCollection<DeviceModel>(matrixDeviceList);
                    ShowPreviewImage(gw, gh, imagePath, imageRatio);
                });
            });
        }

        private async void CancelClick(object sender, RoutedEventArgs e)
        {
            var view = new DialogMessage
            {
                DataContext = new DialogMessageViewModel
                {
                    Msg = CancelTipsMsg
                }
            };
            // The dialog result is treated as a bool, and only true confirms. transcode is null
            // until the first crop has started, so the call is skipped then.
            object ret = await DialogHost.Show(view);
            if (ret != null && (bool)ret)
            {
                transcode?.CancelCrop();
            }
        }

        private void ClearLogClick(object sender, RoutedEventArgs e)
        {
            ClearUploadLog();
        }

        /// <summary>
        /// 执行裁剪操作
        /// </summary>
        private (bool,CropOptions) DoCrop()
        {
            ClearUploadLog();
            string deviceType = null;
            int? gwComboBox = null;
            int? ghComboBox = null;
            int? layerOverComboBox = null;
            bool FullRadioChecked = false;
            bool StretchRadioChecked = false;
            int videoRatio = 0;
            // Control values must be read on the UI thread. The locals are captured so the rest of
            // the method can run in the background.
            Dispatcher.Invoke(() => {
                deviceType = CuttingDeviceType.SelectedItem as string;
                gwComboBox = CuttingGwComboBox.SelectedItem as int?;
                ghComboBox = CuttingGhComboBox.SelectedItem as int?;
                layerOverComboBox = CuttingLayerOver.SelectedItem as int?;
                // The checks run in the order Full, Stretch, Adaption, and each checked box
                // overwrites videoRatio. With none checked, it stays 0 and both flags stay false.
                if (Full_Radio.IsChecked == true) {
                    FullRadioChecked = true;
                    videoRatio = 0;
                }
                if(Stretch_Radio.IsChecked == true) {
                    StretchRadioChecked = true;
                    videoRatio = 2;
                }
                if(Adaption_Radio.IsChecked == true) {
                    videoRatio = 1;
                }
            });
            string file = viewModel.CropFilePath;
            bool hasLack = false;
            // Device type, width, height, overlay and a chosen file are all required. Any gap
            // shows one info dialog and stops before anything on disk is touched.
            if (string.IsNullOrEmpty(deviceType) || gwComboBox == null || ghComboBox == null || layerOverComboBox == null || file.IsNullOrEmpty())
            {
                hasLack = true;
            }
            if (hasLack)
            {
                Dispatcher.Invoke(() => DialogHelper.ShowInfo("string_msg_completeInfo"));
                return (false,null);
            }
            string filename = Path.GetFileName(file);
            int gw = (int)gwComboBox;
            int gh = (int)ghComboBox;
            int layerOver = (int)layerOverComboBox;
            List<string> supportWirelessDeviceType = _appConfig.GetSupportWirelessDeviceType();
            // The device type's resolution is passed as both of the first two arguments, so each
            // tile is square.
            int resolution = _appConfig.getByName(deviceType).resolution;
            CropOptions options = OptionsBuilder.buildMatrixOptions(resolution, resolution, gw, gh, file, filename, deviceType, videoRatio, 20, 0);
            options.overlay = layerOver;
            options.isStretch = StretchRadioChecked;
            options.isFullScreen = FullRadioChecked;
            // Device types that the config lists as supporting wireless use motorMode 1. All
            // others keep the value set by the builder.
            if (supportWirelessDeviceType.Contains(deviceType))
            {
                options.motorMode = 1;
            }
            // Output from an earlier run is removed first. A failure to clear is only logged, and
            // CreateDir then makes sure each folder exists.
            try
            {
                FileUtils.ClearDirectory(options.baseDire);
                FileUtils.ClearDirectory(options.matrixMaskDir);
                FileUtils.ClearDirectory(options.matrixCropDir);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e);
            }
            FileUtils.CreateDir(options.baseDire);
            FileUtils.CreateDir(options.matrixMaskDir);
            FileUtils.CreateDir(options.matrixCropDir);

            // All tile borders return to white so that only tiles finished in this run turn green
            // through CropCallback.
            foreach (DeviceModel device in viewModel.MatrixDeviceList)
            {
                device.BorderSolidColorBrush = (SolidColorBrush)ResourceHelper.FindResource("color_brush_white");
            }
            // A new transcoder is created on every run and kept in the field, so CancelClick
            // targets the crop currently running.
            transcode = new TranscodeWithFFmpegBinary();
            transcode.cropCallback += CropCallback;
            long t1 = Utils.LocalTimestampSecond();
            var assembleFile = transcode.Crop(options);
            long t2 = Utils.LocalTimestampSecond();
            try
            {
                // The mask folder is emptied whether the crop succeeded or not.
                FileUtils.ClearDirectory(options.matrixMaskDir);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e);
            }
            // On success the results in baseDire are kept and the options are returned. On failure
            // the partial output in baseDire is deleted.
            if (assembleFile == true)
            {
                return (true,options);
            }
            try
            {
                FileUtils.ClearDirectory(options.baseDire);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e);
            }
            return (false,null);
        }

        private void UpdateUploadState(bool uploading, bool enable)
        {
            // Uploading and Enabled are set together, so the controls stay disabled for as long as
            // a crop is running.
            viewModel.Uploading = uploading;
            viewModel.Enabled = enable;
        }

        private void CropClick(object sender, RoutedEventArgs e)
        {
            // The crop runs off the UI thread. The finally block re-enables the page even when
            // DoCrop throws, and the exception is only logged.
            Task.Run(() => {
                try
                {
                    UpdateUploadState(true, false);
                    DoCrop();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(ex);
                }
                finally
                {
                    UpdateUploadState(false, true);
                }
            });
        }

        private void UpdateUploadLog(string position, string msg, bool state)
        {
            // May be called from transcoder callbacks, so the log list is changed only on the UI
            // thread. The entry text is position and message joined by a space.
            Dispatcher.Invoke(() => {
                DateTime datetime = DateTime.Now;
                string time = datetime.ToString("HH:mm");
                string message = position + " " + msg;
                viewModel.LogList.Add(new LogMsgModel
                {
                    Message = message,
                    IsSuccess = state,
                });
                viewModel.LogClearable = !viewModel.LogList.IsNullOrEmpty();
                //scroll bar down
                if (viewModel.LogList.Count > 0)
                {
                    // Scrolls to the newest entry so the latest result stays in view.
                    Log_ListView.ScrollIntoView(Log_ListView.Items[Log_ListView.Items.Count - 1]);
                }
            });
        }

        private void ClearUploadLog()
        {
            // Resets the log, the progress text and the percentage together, and recomputes
            // LogClearable from the now-empty list.
            Dispatcher.Invoke(() => {
                viewModel.LogList.Clear();
                viewModel.ProgressMessage = "";
                viewModel.Progress = 0;
                viewModel.LogClearable = !viewModel.LogList.IsNullOrEmpty();
            });
        }

        /// <summary>
        /// Receives the transcoder's progress. Transcoding and Cropping update only the progress
        /// text and value. A success result also adds a log line, and Fail shows the failure text
        /// with no position or progress.
        /// </summary>
        private void CropCallback(CropMessage cropMessage, CropOptions options)
        {
            string position = "";
            if (cropMessage.State == VideoStateEnum.Transcoding)
            {
                string TranscodingMsg = (string)ResourceHelper.FindResource("string_transcoding");
                UpdateCropLog(cropMessage.Progress, position, TranscodingMsg, VideoStateEnum.Transcoding);
            }
            else if (cropMessage.State == VideoStateEnum.Cropping)
            {
                // The position label is row then column. For row 2, column 3, it is "2-3".
                position = $"{cropMessage.H}-{cropMessage.W}";
                UpdateCropLog(cropMessage.Progress, position, CropingMsg, VideoStateEnum.Cropping);
                // At 100 percent the matching tile turns green. The lookup uses the same column
                // and row numbering as GenerateMatrix.
                if (cropMessage.Progress == 100)
                {
                    DeviceModel device = viewModel.MatrixDeviceList.First(d => d.PositionW == cropMessage.W && d.PositionH == cropMessage.H);
                    device.BorderSolidColorBrush = (SolidColorBrush)ResourceHelper.FindResource("color_brush_green");
                }
                if (cropMessage.CropResult == VideoStateEnum.Success)
                {
                    position = $"{cropMessage.H}-{cropMessage.W}";
                    UpdateCropLog(cropMessage.Progress, position, CropSuccessMsg, VideoStateEnum.Success);
                }
            }
            else if (cropMessage.State == VideoStateEnum.Fail)
            {
                UpdateCropLog(null, "", CropFailMsg, VideoStateEnum.Fail);
            }
        }

        private void UpdateCropLog(int? progress, string position, string cropMsg, VideoStateEnum cropSate)
        {
            // A null progress, as sent for Fail, leaves the progress bar where it was.
            if (progress != null)
            {
                viewModel.Progress = (int)progress;
            }
            string msg = position + " " + cropMsg;
            viewModel.ProgressMessage = msg;
            // Only Success entries reach the log list. Every other state only replaces
            // ProgressMessage.
            if (cropSate == VideoStateEnum.Success)
            {
                UpdateUploadLog(position, cropMsg, true);
            }
        }

        private void SelectFile(object sender, RoutedEventArgs e)
        {
            string path = FileHelper.OpenFileDialog();
            // A null path means the dialog returned no file, and the page stays unchanged.
            if(path != null)
            {
                viewModel.CropFilePath = path;
                viewModel.CropFileName = Path.GetFileName(path);
                string filename = Path.GetFileNameWithoutExtension(path);
                string tempDir = FileUtils.GetTempDir();
                // The thumbnail goes in the temp folder under the video's base name with .jpg. Two
                // videos with the same base name share one thumbnail path.
                string fileWithoutSuffix = filename + ".jpg";
                string thumbnailPath = Path.Combine(tempDir, fileWithoutSuffix);
                viewModel.ThumbnailPath = thumbnailPath;
                FFmpegHelper.thumbnail(path, viewModel.ThumbnailPath);
                // The preview is redrawn from the new thumbnail with the current grid and display
                // mode. The old log is cleared because it belonged to the previous file.
                CuttingShowPreviewImage();
                ClearUploadLog();
            }
        }

        private void OnRadioChecked(object sender, RoutedEventArgs e)
        {
            CuttingShowPreviewImage();
        }

        /// <summary>
        /// Same mode mapping as CuttingGenerateMatrix, but only the preview is redrawn. The tile
        /// grid is not rebuilt.
        /// </summary>
        private void CuttingShowPreviewImage()
        {
            int? GW = CuttingGwComboBox.SelectedItem as int?;
            int? GH = CuttingGhComboBox.SelectedItem as int?;
            int imageRatio = 0;
            if (Full_Radio.IsChecked == true)
            {
                imageRatio = 0;
            }
            else if (Adaption_Radio.IsChecked == true)
            {
                imageRatio = 1;
            }
            else if (Stretch_Radio.IsChecked == true)
            {
                imageRatio = 2;
            }
            ShowPreviewImage(GW, GH, viewModel?.ThumbnailPath, imageRatio);
        }

        private void ShowPreviewImage(int? gw, int? gh, string imagePath, int imageRatio)
        {
            try
            {
                if (gw == null || gh == null)
                {
                    return;
                }
                int width = (int)gw;
                int height = (int)gh;
                // Uses the DeviceSize stored by the last GenerateMatrix, so the preview matches
                // the current tile size.
                int deviceSize = viewModel.DeviceSize;
                if (imagePath.IsNullOrEmpty())
                {
                    PreviewImage.Source = null; 
                    return;
                }
                BitmapImage bmpImage = new BitmapImage(new Uri(imagePath));
                var thumbWidth = bmpImage.Width;
                var thumbHeight = bmpImage.Height;
                // GetMeasure returns a width and height for each of the three modes, based on the
                // thumbnail size, the grid size and the tile size.
                MeasureOption measureOption = FFmpegHelper.GetMeasure(thumbWidth, thumbHeight, width, height, deviceSize);

                // Full and Stretch both fill the given box with Stretch.Fill. Adaption sets only
                // the size and does not change Stretch.
                if (imageRatio == 0)
                {
                    PreviewImage.Source = bmpImage;
                    PreviewImage.Width = measureOption.FullW;
                    PreviewImage.Height = measureOption.FullH;
                    PreviewImage.Stretch = System.Windows.Media.Stretch.Fill;
                } else if (imageRatio == 1)
                {
                    PreviewImage.Source = bmpImage;
                    PreviewImage.Width = measureOption.AdaptionW;
                    PreviewImage.Height = measureOption.AdaptionH;
                } else if (imageRatio == 2)
                {
                    PreviewImage.Source = bmpImage;
                    PreviewImage.Width = measureOption.StretchW;
                    PreviewImage.Height = measureOption.StretchH;
                    PreviewImage.Stretch = System.Windows.Media.Stretch.Fill;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void DataGridRow_DragEnter(object sender, DragEventArgs e)
        {
            // Scrolls the audio grid while a row is dragged over other rows, moving toward the
            // pointer's direction.
            DataGridRow s = (sender as DataGridRow);
            if (s != null)
            {
                int index = dataGrid.Items.IndexOf(s.DataContext);
                // The first and last rows are skipped, which keeps index - 1 and index + 1 within
                // the item list.
                if (index == 0)
                {
                    return;
                }
                if (index == dataGrid.Items.Count - 1)
                {
                    return;
                }
                Point currentMousePos = e.GetPosition(s);
                // Positive deltaY means the pointer moved down since the last event, so the next
                // row is scrolled into view; negative means up. Zero changes nothing.
                double deltaY = currentMousePos.Y - previousMousePos.Y;

                if (deltaY > 0)
                {
                    // 鼠标向下滑动
                    dataGrid.ScrollIntoView(dataGrid.Items[index+1]);
                }
                else if (deltaY < 0)
                {
                    // 鼠标向上滑动
                    dataGrid.ScrollIntoView(dataGrid.Items[index - 1]);
                }
                previousMousePos = currentMousePos;
            }
        }

        private void DataGridRow_DragLeave(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// 音频列表拖拽排序
        /// </summary>
        /// <param name="sender">The target DataGridRow.</param>
        /// <param name="e">The event arguments.</param>
        private void DataGridRow_Drop(object sender, DragEventArgs e)
        {
            // Reorders two audio files by swapping their numeric prefixes on disk; the list is
            // then rebuilt from the folder. Example: dropping 005_e.mp3 on 002_b.mp3 copies 002_b
            // to tmp, moves 005_e to 002_e.mp3, moves tmp to 005_b.mp3 and deletes 002_b.mp3.
            var target = ((DataGridRow)sender).DataContext as MediaModel;
            var new_Item = e.Data.GetData(typeof(MediaModel)) as MediaModel;

            int targetIndex = dataGrid.Items.IndexOf(target);
            int new_ItemIndex = dataGrid.Items.IndexOf(new_Item);
            // Dropping a row on itself, or an item that is not in the grid (index -1), does
            // nothing.
            if (targetIndex != new_ItemIndex)
            {
                if(targetIndex >= 0 && new_ItemIndex >= 0)
                {
                    // With equal names the new paths would collide with the originals, and the
                    // final delete would remove a file just written, so the swap is skipped.
                    if (new_Item.Name == target.Name)
                    {
                        return;
                    }
                    var directory = Path.GetDirectoryName(new_Item.Path);
                    // The temporary copy has no .mp3 extension, so RefreshAudioList never lists it
                    // even if it stays behind.
                    string tmpPath = Path.Combine(directory, "tmp");
                    File.Copy(target.Path, tmpPath, true);

                    // Prefixes are zero-padded to three digits, so index 2 becomes "002_".
                    string newItemName = string.Format("{0:000}", target.Index) + "_" + new_Item.Name;
                    string newItemPath = Path.Combine(directory, newItemName);
                    string targetName = string.Format("{0:000}", new_Item.Index) + "_" + target.Name;
                    string targetPath = Path.Combine(directory, targetName);
                    File.Move(new_Item.Path, newItemPath, true);
                    File.Move(tmpPath, targetPath, true);
                    try
                    {
                        // Once both renamed files exist, the target's old name is removed. Failure
                        // is only logged, because the swap itself already succeeded.
                        File.Delete(target.Path);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog(ex);
                    }
                    Task.Run(() => { RefreshAudioList(); });
                }
            }
            
        }

        // Important - set the Cursor to show Move when we drag the DataGridRow.
        private void DataGridRow_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Shows a move cursor for the whole drag. DataGridRow_MouseMove clears the override
            // once DoDragDrop returns.
            Mouse.OverrideCursor = Cursors.SizeAll;
            e.UseDefaultCursors = false;
            e.Handled = true;
        }

        private void DataGridRow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down scroll the grid by one line through its inner ScrollViewer. Other keys
            // pass through.
            switch (e.Key)
            {
                case Key.Up:
                    ScrollLine(false);
                    break;
                case Key.Down:
                    ScrollLine(true);
                    break;
            }
        }

        private void ScrollLine(bool IsDown)
        {
            // The DataGrid's ScrollViewer sits inside its template, so it is found by searching
            // the visual tree. Without one, nothing scrolls.
            ScrollViewer? scrollViewer = CsVisualTreeHelper.FindVisualChild<ScrollViewer>(dataGrid);
            if (scrollViewer == null)
            {
                return;
            }
            if (IsDown)
            {
                scrollViewer.LineDown();
            }
            else
            {
                scrollViewer.LineUp();
            }
        }

        private void DataGridRow_MouseMove(object sender, MouseEventArgs e)
        {
            // The handler is attached to an Image inside a row, which acts as the drag handle, so
            // the row is found by walking up from it.
            DataGridRow? row = CsVisualTreeHelper.FindVisualParent<DataGridRow>(sender as Image);
            if (row == null)
            {
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DoDragDrop blocks until the drop or cancel completes, so resetting the cursor
                // afterwards undoes the override set in GiveFeedback.
                DragDrop.DoDragDrop(row, row.Item, DragDropEffects.Move);
                Mouse.OverrideCursor = null;
            }
        }

        private void SelectMultiFile_Click(object sender, RoutedEventArgs e)
        {
            string[] files = FileHelper.SelectMultiVideo();
            if(files == null)
            {
                return;
            }
            // A new selection replaces the previous video list and its extraction log. Cancelling
            // the dialog, which gives null, keeps both.
            viewModel.VideoList.Clear();
            viewModel.ExtracAudioLogList.Clear();
            foreach (string file in files)
            {
                viewModel.VideoList.Add(new MediaModel(Path.GetFileName(file), file));
            }
        }

        private void ExtractAudio_Click(object sender, RoutedEventArgs e)
        {
            viewModel.ExtracAudioLogList.Clear();
            // Extraction runs in the background. The UI is disabled for the whole batch, and the
            // audio list is rebuilt once at the end.
            Task.Run(() => {
                FileUtils.CreateDir(OptionsBuilder.GetAudioDir());
                // Numbering continues from the highest prefix already in the folder. The loop
                // increments before use, so with 001_a.mp3 and 004_b.mp3 present, the first new
                // file is 005_.
                int startIndex = GetStartIndex();
                viewModel.Enabled = false;
                foreach (MediaModel media in viewModel.VideoList)
                {
                    startIndex++;
                    string mediaName = Path.GetFileName(media.Path);
                    try
                    {
                        // Files without an audio track and files that throw give their number back
                        // (startIndex--), so the next success reuses it. A false result from
                        // ExtractAudio keeps the number used.
                        if (FFmpegHelper.HasAudio(media.Path))
                        {
                            ITranscode transcode = new TranscodeWithFFmpegBinary();
                            string tempFilename = Path.GetFileNameWithoutExtension(media.Path);
                            // Output name is the three-digit prefix, an underscore and the
                            // source's base name with .mp3, for example 005_clip.mp3.
                            string audioSavePath = OptionsBuilder.GetAudioSavePath(string.Format("{0:000}", startIndex) + "_" + tempFilename + ".mp3");
                            bool flag = transcode.ExtractAudio(media.Path, audioSavePath);

                            string msg = flag ? mediaName + ExtractSuccess : mediaName + ExtractFail;
                            AddExtractAudioLog(new LogMsgModel
                            {
                                Message = msg, 
                                IsSuccess = flag 
                            });
                        }
                        else
                        {
                            startIndex--;
                            AddExtractAudioLog(new LogMsgModel
                            {
                                Message = mediaName + ExtractFailNoAudio,
                                IsSuccess = false
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        startIndex--;
                        AddExtractAudioLog(new LogMsgModel
                        {
                            Message = mediaName + ExtractFail,
                            IsSuccess = false
                        });
                        LogHelper.WriteLog(ex);
                    }
                }
                RefreshAudioList();
                viewModel.Enabled = true;
            });
        }

        /// <summary>
        /// Returns the largest numeric prefix among the mp3 files in the audio folder, or 0 if none
        /// parses. Names without an underscore are skipped, and prefixes that are not numbers are
        /// logged and skipped.
        /// </summary>
        private int GetStartIndex()
        {
            string[] files = FileUtils.GetFiles(OptionsBuilder.GetAudioDir(), "*.mp3");
            List<int> list = new List<int>();
            foreach (var file in files)
            {
                var filename = Path.GetFileName(file);
                // Only the text before the first underscore matters. "012_my_song.mp3" gives 12.
                string[] strings = filename.Split("_");
                if (strings.Length >= 2)
                {
                    string prefix = strings[0];
                    try
                    {
                        int index = int.Parse(prefix);
                        list.Add(index);
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteLog(e);
                    }
                }
            }
            if(list.Count == 0)
            {
                return 0;
            }
            list.Sort();
            return list[list.Count - 1];
        }

        private void AddExtractAudioLog(LogMsgModel model)
        {
            // Log entries can come from the extraction worker, so they are added on the UI thread,
            // and the view scrolls to the newest one.
            Dispatcher.Invoke(() => {
                viewModel.ExtracAudioLogList.Add(model);
                //scroll bar down
                if (viewModel.ExtracAudioLogList.Count > 0)
                {
                    ListView_ExtracAudioLog.ScrollIntoView(ListView_ExtracAudioLog.Items[ListView_ExtracAudioLog.Items.Count - 1]);
                }
            });
        }

        private void ExplorerAudioFolder(object sender, RoutedEventArgs e)
        {
            FileUtils.OpenFolder(OptionsBuilder.GetAudioDir());
        }

        /// <summary>
        /// Rebuilds the audio list from the folder. It clears the list on the UI thread first,
        /// scans the files off it, then publishes a list sorted by prefix. Callers run it through
        /// Task.Run.
        /// </summary>
        private void RefreshAudioList()
        {
            Dispatcher.Invoke(() => { 
                viewModel.AudioList.Clear(); 
            });
            var strings = FileUtils.GetFiles(OptionsBuilder.GetAudioDir(), "*.mp3");
            List<MediaModel> list = new List<MediaModel>();
            foreach (var s in strings)
            {
                string fileName = Path.GetFileName(s);
                // The prefix ends at the first underscore and must be at least one character long.
                // "007_song_a.mp3" gives index 7 and name "song_a.mp3". Names starting with "_" or
                // with no underscore are ignored.
                int number = fileName.IndexOf("_");
                if (number>0)
                {
                    try
                    {
                        string prefixStr = fileName.Substring(0, number);
                        string suffixStr = fileName.Substring(number+1);
                        int index = int.Parse(prefixStr);
                        list.Add(new MediaModel(
                            index,
                            suffixStr,
                            s
                        ));
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteLog(e);
                    }
                }
            }

            Dispatcher.Invoke(() => {
                // Sorting by the parsed number, not the file name, keeps 9_ ahead of 010_ even
                // when padding differs.
                list = list.OrderBy(x => x.Index).ToList();
                viewModel.AudioList = new ObservableCollection<MediaModel>(list);
            });
        }

        private async void RenameAudio_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button sits inside a row, and that row's MediaModel is the file to
            // rename.
            DataGridRow? row = CsVisualTreeHelper.FindVisualParent<DataGridRow>(sender as Button);
            MediaModel mediaModel = row.DataContext as MediaModel;
            var view = new DialogMessage
            {
                DataContext = new DialogMessageViewModel
                {
                    TextBoxText = mediaModel.Name,
                    Editable = true,
                    IsEnableCheckedBox = false,
                }
            };
            object ret = await DialogHost.Show(view);
            if(ret != null && (bool)ret)
            {
                string Name = (view.DataContext as DialogMessageViewModel).TextBoxText;
                // An empty name cancels the rename. The .mp3 extension is added if missing so the
                // file still matches the folder's *.mp3 filter.
                if (string.IsNullOrEmpty(Name))
                {
                    return;
                }
                if (!Name.EndsWith(".mp3"))
                {
                    Name += ".mp3";
                }
                // The kept index is written without zero padding, so index 7 gives "7_name.mp3".
                // RefreshAudioList and GetStartIndex both still parse it as 7.
                Name = $"{mediaModel.Index}_{Name}";
                string path = Path.Combine(Path.GetDirectoryName(mediaModel.Path), Name);
                // Overwrite is allowed, so a file already at the new name is replaced.
                File.Move(mediaModel.Path, path, true);
                Task.Run(() => { RefreshAudioList(); });
            }
        }

        private async void DeleteAudio_click(object sender, RoutedEventArgs e)
        {
            // Finds the row's MediaModel from the clicked button, as in RenameAudio_Click.
            DataGridRow? row = CsVisualTreeHelper.FindVisualParent<DataGridRow>(sender as Button);
            MediaModel mediaModel = row.DataContext as MediaModel;
            string content = (string)ResourceHelper.FindResource("string_msg_delete");
            var view = new DialogMessage
            {
                DataContext = new DialogMessageViewModel
                {
                    Msg = content,
                    IsCheckBoxChecked = false,
                    IsEnableCheckedBox = false
                }
            };
            object ret = await DialogHost.Show(view);
            if (ret != null && (bool)ret)
            {
                // The file is deleted only after the dialog returns true. The list is then rebuilt
                // from disk, not edited in place.
                File.Delete(mediaModel.Path);
                Task.Run(() => { RefreshAudioList(); });
            }
        }
    }
}
