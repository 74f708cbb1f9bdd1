/*
 * Drives a WPF page that sends video to a grid of gw × gh devices in three modes: crop one source
 * video into per-tile clips and upload them, upload tiles cut earlier and found on disk, or
 * transcode one video and send the same clip to every tile. Each mode runs on a background task
 * that zips each tile's files, builds a download URL and starts a DeviceUploadModel. A six-permit
 * semaphore caps how many tiles are in flight, and a CountdownLatch sized to the tile count holds
 * the task until the run ends and the controls are re-enabled. DeviceUploadProgressEvent receives
 * per-tile results, frees a permit on each final state, colours the tile border and puts failed
 * tiles on the view model's retry list, which the retry paths drain. Cancel sets a shared flag,
 * stops cropping or transcoding, releases all permits so a blocked loop wakes and returns, and
 * resets the latch.
 */
using Castle.Core.Internal;
using Zalvetia.Core.connectivity;
using Zalvetia.Core.constants;
using Zalvetia.Core.entity;
using Zalvetia.Core.service;
using Zalvetia.Core.services;
using Cs.Common;
using Zalvetia.FFmpeg;
using Zalvetia.FFmpeg.callback;
using Zalvetia.Gui.db;
using Zalvetia.Gui.Domain;
using Zalvetia.Gui.Event;
using Zalvetia.Gui.helper;
using Cs.Http;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Zalvetia.Gui.views;

/// <summary>
///  PageCropOnline.xaml 的交互逻辑
///  视频裁剪在线上传
/// </summary>
public partial class PageCropOnline : Page
{
    private readonly ILogger logger = LogHelper.getLogger();
    /// <summary>
    /// Set by Cancel and read by each upload loop right after it gets a semaphore permit. Every
    /// upload or retry click clears it before starting, so a cancel stops only the run in progress.
    /// </summary>
    private bool _IsCanceled = false;

    /// <summary>
    /// Localized texts are read once here and again in OnLanguageChange, so messages built later
    /// follow the current language. TIMEOUT_ERROR_MSG and UPLOADTIMEOUT_ERROR_MSG load the same
    /// resource key.
    /// </summary>
    private string TIMEOUT_ERROR_MSG = (string)ResourceHelper.FindResource("string_msg_Timeout");
    private string CANCEL_TIPS_MSG = (string)ResourceHelper.FindResource("string_msg_CancelTips");

    private string UPLOADTIMEOUT_ERROR_MSG = (string)ResourceHelper.FindResource("string_msg_Timeout");
    private string UPLOAD_VIDEO_MSG = (string)ResourceHelper.FindResource("string_msg_UploadVideo");
    private string UPLOAD_SUCCESS_MSG = (string)ResourceHelper.FindResource("string_msg_UploadSuccess");
    private string UPLOAD_FAIL_MSG = (string)ResourceHelper.FindResource("string_msg_UploadFail");
    private string UPLOAD_EXIST_MSG = (string)ResourceHelper.FindResource("string_msg_UploadExist");

    private string CROPING_MSG = (string)ResourceHelper.FindResource("string_croping");
    private string CROP_FAIL_MSG = (string)ResourceHelper.FindResource("string_cropFail");
    private string CROP_SUCCESS_MSG = (string)ResourceHelper.FindResource("string_cropSuccess");

    private string UPLOAD_PROGRESS = (string)ResourceHelper.FindResource("string_msg_UploadProgress");
    private string UPLOAD_FAIL_DEVICE_NOT_EXIST_OR_OFFLINE = (string)ResourceHelper.FindResource("string_msg_UploadFail_DeviceNotExistOrOffline");
    private string UPLOAD_FAIL_DEVICE_OFFLINE = (string)ResourceHelper.FindResource("string_label_deviceOffline");

    private string FILE_NOT_FOUND = (string)ResourceHelper.FindResource("string_label_FileNotFound");

    private string TRANSCODING_MSG = (string)ResourceHelper.FindResource("string_transcoding");
    private string TRANSCODE_SUCCESS_MSG = (string)ResourceHelper.FindResource("string_transcodeSuccess");
    private string TRANSCODE_FAIL_MSG = (string)ResourceHelper.FindResource("string_transcodeFail");

    /// <summary>
    /// Brushes are loaded once and are not reloaded on language change. White resets a tile border
    /// before a run, green marks a tile whose upload ended well, and red marks a tile that failed.
    /// </summary>
    private readonly SolidColorBrush COLOR_WHITE = (SolidColorBrush)ResourceHelper.FindResource("color_brush_white");
    private readonly SolidColorBrush COLOR_GRAY = (SolidColorBrush)ResourceHelper.FindResource("color_brush_gray");
    private readonly SolidColorBrush COLOR_BLACK = (SolidColorBrush)ResourceHelper.FindResource("color_brush_black");
    private readonly SolidColorBrush COLOR_GREEN = (SolidColorBrush)ResourceHelper.FindResource("color_brush_green");
    private readonly SolidColorBrush COLOR_RED = (SolidColorBrush)ResourceHelper.FindResource("color_brush_red");

    /// <summary>
    /// Set as DataContext in InitViewModel; holds the grid, the retry list, the log, the progress
    /// values and the enabled and uploading flags that the XAML binds to.
    /// </summary>
    private PageCropOnlineViewModel viewModel;
    private IAppConfig _appConfig;
    /// <summary>
    /// Replaced by a new TranscodeWithFFmpegBinary at the start of each crop or clone run; Cancel
    /// calls CancelCrop and CancelTranscode on whichever instance was created last.
    /// </summary>
    private ITranscode transcode;
    /// <summary>
    /// Used once, in InitViewModel, to load the stored matrix for the current matrix id.
    /// </summary>
    private ICsDbContext _dbContext;

    /// <summary>
    /// Caps tiles in flight at six: each upload loop takes a permit before preparing a tile, and
    /// the permit comes back through ReleaseSemaphore when the tile reaches a final state, when
    /// preparing it throws, or when Cancel releases all six at once.
    /// </summary>
    private const int SemaphoreCount = 6;
    private readonly Semaphore UploadSemaphore = new Semaphore(SemaphoreCount, SemaphoreCount);
    /// <summary>
    /// Upload models of the current run. Each run replaces the list, and additions happen under
    /// _uploadProgressLock, the same lock the progress callback holds while UpdateProgress sums the
    /// models' progress.
    /// </summary>
    private IList<DeviceUploadModel> uploadList = new List<DeviceUploadModel>();
    private readonly object _uploadProgressLock = new object();
    /// <summary>
    /// Created per run with one count per tile. The background task blocks in Wait on it, while the
    /// upload loops and Cancel reach the same instance through this field.
    /// </summary>
    private CountdownLatch countdownLatch;

    /// <summary>
    /// Sync group of this app's matrix; ShowMatrix uses it to find the matrix device, and the
    /// upload loops pass it to the pool when the stored matrix has no device at a position.
    /// </summary>
    private int? SyncGroup;
    /// <summary>
    /// The view model is built before InitializeComponent, so DataContext is already set when the
    /// XAML loads and handlers raised while loading find a view model.
    /// </summary>
    public PageCropOnline()
    {
        NavigationEvent.PostNavigation("string_pageUpload");
        InitViewModel();
        InitializeComponent();
    }

    /// <summary>
    /// Loads the supported device types and the stored matrix for the current matrix id and caches
    /// the sync group. A null stored matrix leaves the option combos editable unless ShowMatrix
    /// finds a matching connected device.
    /// </summary>
    private void InitViewModel()
    {
        _appConfig = new CacheAppConfig();
        _dbContext = CsDbFactory.CreateDbContext();
        viewModel = new PageCropOnlineViewModel();
        viewModel.DeviceType = _appConfig.GetSupportMatrixList();
        DataContext = viewModel;
        int? matrixId = CsDomain.GetMatrixId();
        SyncGroup = CsDomain.GetSyncGroup();
        viewModel.Matrix = _dbContext.GetMatrix(matrixId);
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    /// <summary>
    /// The language event is static, so it is subscribed here and removed in Page_UnLoaded;
    /// otherwise a page no longer shown would stay referenced and keep receiving the event.
    /// </summary>
    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        EventService.LanguageChangeEvent += OnLanguageChange;
        ShowMatrix();
    }

    private void Page_UnLoaded(object sender, RoutedEventArgs e)
    {
        EventService.LanguageChangeEvent -= OnLanguageChange;
    }

    /// <summary>
    /// Reloads every message string so that later progress lines and log entries use the new
    /// language; brushes and entries already in the log are left as they are.
    /// </summary>
    private void OnLanguageChange()
    {
        TIMEOUT_ERROR_MSG = (string)ResourceHelper.FindResource("string_msg_Timeout");
        CANCEL_TIPS_MSG = (string)ResourceHelper.FindResource("string_msg_CancelTips");

        UPLOADTIMEOUT_ERROR_MSG = (string)ResourceHelper.FindResource("string_msg_Timeout");
        UPLOAD_VIDEO_MSG = (string)ResourceHelper.FindResource("string_msg_UploadVideo");
        UPLOAD_SUCCESS_MSG = (string)ResourceHelper.FindResource("string_msg_UploadSuccess");
        UPLOAD_FAIL_MSG = (string)ResourceHelper.FindResource("string_msg_UploadFail");
        UPLOAD_EXIST_MSG = (string)ResourceHelper.FindResource("string_msg_UploadExist");

        CROPING_MSG = (string)ResourceHelper.FindResource("string_croping");
        CROP_FAIL_MSG = (string)ResourceHelper.FindResource("string_cropFail");
        CROP_SUCCESS_MSG = (string)ResourceHelper.FindResource("string_cropSuccess");

        UPLOAD_PROGRESS = (string)ResourceHelper.FindResource("string_msg_UploadProgress");
        UPLOAD_FAIL_DEVICE_NOT_EXIST_OR_OFFLINE = (string)ResourceHelper.FindResource("string_msg_UploadFail_DeviceNotExistOrOffline");
        UPLOAD_FAIL_DEVICE_OFFLINE = (string)ResourceHelper.FindResource("string_label_deviceOffline");

        FILE_NOT_FOUND = (string)ResourceHelper.FindResource("string_label_FileNotFound");

        TRANSCODING_MSG = (string)ResourceHelper.FindResource("string_transcoding");
        TRANSCODE_SUCCESS_MSG = (string)ResourceHelper.FindResource("string_transcodeSuccess");
        TRANSCODE_FAIL_MSG = (string)ResourceHelper.FindResource("string_transcodeFail");
    }

    /// <summary>
    /// Presets the type, gw and gh of all three option groups from a known matrix and locks them
    /// through EnabledOptional. The stored matrix wins; otherwise a connected device in this sync
    /// group supplies the values. With neither, the options stay editable and nothing is
    /// preselected.
    /// </summary>
    private void ShowMatrix()
    {
        List<Device>? devices = ConnectPool.getInstance().getDevices();
        // Devices in the default sync id are excluded so an ungrouped device is not taken for the
        // matrix; a null device list leaves matrixDevice null and falls to the editable branch.
        var matrixDevice = devices?.FirstOrDefault(d => d.syncId == SyncGroup && d.syncId != DeviceConstants.DefaultSyncId);
        if (viewModel.Matrix != null || matrixDevice != null)
        {
            string deviceType;
            int gw, gh;
            if (viewModel.Matrix != null)
            {
                deviceType = viewModel.Matrix.DeviceType;
                gw = viewModel.Matrix.Gw;
                gh = viewModel.Matrix.Gh;
            }
            else
            {
                deviceType = matrixDevice.getDeviceType();
                gw = matrixDevice.gw;
                gh = matrixDevice.gh;
            }
            CuttingDeviceType.SelectedItem = deviceType;
            CuttingGwComboBox.SelectedItem = gw;
            CuttingGhComboBox.SelectedItem = gh;

            CuttedDeviceTypeCombobox.SelectedItem = deviceType;
            CuttedGwCombobox.SelectedItem = gw;
            CuttedGhCombobox.SelectedItem = gh;

            CloneDeviceType.SelectedItem = deviceType;
            CloneGwComboBox.SelectedItem = gw;
            CloneGhComboBox.SelectedItem = gh;

            viewModel.EnabledOptional = false;
        }
        else
        {
            viewModel.EnabledOptional = true;
        }
    }

    private void Goback(object sender, RoutedEventArgs e)
    {
        NavigationService.GoBack();
    }

    /// <summary>
    /// Each mode button clears the retry list and log before switching panels and redrawing the
    /// grid, so failures collected in one mode cannot be retried in another.
    /// </summary>
    private void VideoCuttingClick(object sender, RoutedEventArgs e)
    {
        ClearReUploadList();
        SetCurrentActiveBtn((Button)sender, CuttingOptionPanel, CuttingBtnPanel, CutDockPanel);
        ClearUploadLog();
        CuttingGenerateMatrix();
    }

    private void VideoCuttedClick(object sender, RoutedEventArgs e)
    {
        ClearReUploadList();
        SetCurrentActiveBtn((Button)sender, CuttedOptionPanel, CuttedBtnPanel, CutDockPanel);
        ClearUploadLog();
        CuttedGenerateMatrix();
    }

    private void ClearReUploadList()
    {
        viewModel.ClearReUploadList();
    }

    private void CloneClick(object sender, RoutedEventArgs e)
    {
        ClearReUploadList();
        SetCurrentActiveBtn((Button)sender, CloneOptionPanel, CloneBtnPanel, CloneDockPanel);
        ClearUploadLog();
        CloneGenerateMatrix();
    }

    /// <summary>
    /// Resets all three mode buttons and panels, then highlights and shows only the ones passed in.
    /// Cutting and cutted modes both pass CutDockPanel as their retry panel; clone mode passes
    /// CloneDockPanel.
    /// </summary>
    private void SetCurrentActiveBtn(Button btn, Panel optionPanel, Panel btnPanel, Panel reUploadPanel)
    {
        CuttingBtn.Background = COLOR_WHITE;
        CuttingBtn.Foreground = COLOR_BLACK;

        CuttedBtn.Background = COLOR_WHITE;
        CuttedBtn.Foreground = COLOR_BLACK;

        CloneUpload.Background = COLOR_WHITE;
        CloneUpload.Foreground = COLOR_BLACK;

        btn.Background = COLOR_GRAY;
        btn.Foreground = COLOR_WHITE;

        CuttedOptionPanel.Visibility = Visibility.Collapsed;
        CuttingOptionPanel.Visibility = Visibility.Collapsed;
        CloneOptionPanel.Visibility = Visibility.Collapsed;

        optionPanel.Visibility = Visibility.Visible;

        CuttingBtnPanel.Visibility = Visibility.Collapsed;
        CuttedBtnPanel.Visibility = Visibility.Collapsed;
        CloneBtnPanel.Visibility = Visibility.Collapsed;

        btnPanel.Visibility = Visibility.Visible;

        CutDockPanel.Visibility = Visibility.Collapsed;
        CloneDockPanel.Visibility = Visibility.Collapsed;

        reUploadPanel.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// A grid size change rebuilds the preview grid, which also clears the retry list and the log.
    /// </summary>
    private void OnCuttingGwSelectChange(object sender, SelectionChangedEventArgs e)
    {
        CuttingGenerateMatrix();
    }

    private void OnCuttingGhSelectChange(object sender, SelectionChangedEventArgs e)
    {
        CuttingGenerateMatrix();
    }

    /// <summary>
    /// Uses the selected cut folder's stored ratio and its thumbnail for the preview. With no
    /// matching folder the path stays null and the ratio 0, so ShowPreviewImage clears the image
    /// and only the empty grid is shown.
    /// </summary>
    private void CuttedGenerateMatrix()
    {
        int? gw = CuttedGwCombobox.SelectedItem as int?;
        int? gh = CuttedGhCombobox.SelectedItem as int?;

        string? CuttedVideoName = CuttedFileCombobox.SelectedItem as string;
        // Matched by VideoName; CuttedVideoList may still be null before FineCuttedVideo has run,
        // which also yields no match.
        var cuttedVideo = viewModel.CuttedVideoList?.FirstOrDefault(video =>
            video.VideoName == CuttedVideoName
        );
        int videoRatio = 0;
        string thumbnailPath = null;
        if (cuttedVideo != null)
        {
            videoRatio = cuttedVideo.VideoRatio;
            thumbnailPath = Path.Combine(cuttedVideo.MatrixVideoSaveDir, cuttedVideo.ThumbnailName);
        }
        GenerateMatrix(gw, gh, thumbnailPath, videoRatio);
    }

    /// <summary>
    /// Clone mode sends the same clip to every tile, so its grid is drawn without a preview image
    /// and with ratio 0.
    /// </summary>
    private void CloneGenerateMatrix()
    {
        int? gw = CloneGwComboBox.SelectedItem as int?;
        int? gh = CloneGhComboBox.SelectedItem as int?;
        GenerateMatrix(gw, gh, null, 0);
    }

    /// <summary>
    /// The list of cut folders depends on gw, gh and type, so it is rebuilt before the grid is
    /// redrawn with the current selection.
    /// </summary>
    private void OnCuttedGwSelectChange(object sender, SelectionChangedEventArgs e)
    {
        FineCuttedVideo();
        CuttedGenerateMatrix();
    }

    private void OnCuttedGhSelectChange(object sender, SelectionChangedEventArgs e)
    {
        FineCuttedVideo();
        CuttedGenerateMatrix();
    }

    /// <summary>
    /// A type change only rescans the cut folders; the grid size is unchanged, so the grid is not
    /// redrawn here.
    /// </summary>
    private void OnCuttedDeviceTypeSelectChange(object sender, SelectionChangedEventArgs e)
    {
        FineCuttedVideo();
    }

    /// <summary>
    /// Redraws the grid with the chosen folder's thumbnail and ratio.
    /// </summary>
    private void OnCuttedVideoSelectChange(object sender, SelectionChangedEventArgs e)
    {
        CuttedGenerateMatrix();
    }

    /// <summary>
    /// For type P65 the overlap combo is forced to 80 and locked; any other type clears it and
    /// unlocks it, so the user has to pick a value, which DoCrop requires before cropping.
    /// </summary>
    private void OnCuttingDeviceTypeSelectChange(object sender, SelectionChangedEventArgs e)
    {
        var cuttingDeviceType = CuttingDeviceType.SelectedItem as string;
        if (cuttingDeviceType.Equals("P65"))
        {
            CuttingLayerOver.SelectedItem = 80;
            CuttingLayerOver.IsEnabled = false;
        }
        else
        {
            CuttingLayerOver.SelectedItem = null;
            CuttingLayerOver.IsEnabled = true;
        }
        ClearReUploadList();
        ClearUploadLog();
    }

    /// <summary>
    /// A new overlap value makes the previous crop's retry list and log stale, so both are cleared.
    /// </summary>
    private void OnCuttingOverlayerSelectChange(object sender, SelectionChangedEventArgs e)
    {
        ClearReUploadList();
        ClearUploadLog();
    }

    /// <summary>
    /// Scans the matrix video base folder for folders cut earlier and keeps those whose type and
    /// size match the current selection. It does nothing until gw, gh and type are all chosen, and
    /// it keeps the old list when the base folder does not exist.
    /// </summary>
    private void FineCuttedVideo()
    {
        int? gw = CuttedGwCombobox.SelectedItem as int?;
        int? gh = CuttedGhCombobox.SelectedItem as int?;
        string? deviceType = CuttedDeviceTypeCombobox.SelectedItem as string;
        if (!gw.HasValue || !gh.HasValue || string.IsNullOrEmpty(deviceType))
        {
            return;
        }
        var sizeLabel = OptionsBuilder.GetMatrixSizeLabel(gw.Value, gh.Value);
        var matrixVideoBaseDir = OptionsBuilder.GetMatrixVideoBaseDir();
        if (!Directory.Exists(matrixVideoBaseDir))//判断是否存在
        {
            return;
        }
        string[] cuttedDirectories = Directory.GetDirectories(matrixVideoBaseDir);
        IList<CuttedVideoModel> cuttedVideoModels = new List<CuttedVideoModel>();
        foreach (var cuttedDirectory in cuttedDirectories)
        {
            var dirName = Path.GetFileName(cuttedDirectory);
            // Folder names are read as type_video_size_ratio. A name that does not split into
            // exactly four parts, for example because the video name itself contains an
            // underscore, is skipped.
            var values = dirName.Split("_");
            if (values.Count() == 4)
            {
                var type = values[0];
                var videoName = values[1];
                var size = values[2];
                var radio = values[3];
                int videoRatio = 0;
                // A ratio part that is not an integer leaves the ratio at 0, the full-screen code,
                // instead of dropping the folder.
                try
                {
                    videoRatio = int.Parse(radio);
                }
                catch (Exception)
                {
                }
                // The size part is compared with GetMatrixSizeLabel(gw, gh), so only folders cut
                // for this exact grid are listed.
                if (type == deviceType && size == sizeLabel )
                {
                    cuttedVideoModels.Add(new CuttedVideoModel
                    {
                        DeviceType = deviceType,
                        VideoNameWithoutSuffix = videoName,
                        MatrixVideoSaveDir = cuttedDirectory,
                        VideoRatio = videoRatio,
                        RelativeDir = OptionsBuilder.GetMatrixCropRelativeDir(dirName)
                    });
                }
            }
        }
        // An empty list is still set, so the file combo is emptied when no folder matches.
        viewModel.SetCuttedVideoList(cuttedVideoModels);
    }

    /// <summary>
    /// Maps the preview mode radios to the ratio code used throughout this page: Full 0, Adaption
    /// 1, Stretch 2; with none checked the code stays 0.
    /// </summary>
    private void CuttingGenerateMatrix()
    {
        int? gw = CuttingGwComboBox.SelectedItem as int?;
        int? gh = CuttingGhComboBox.SelectedItem as int?;
        int videoRadio = 0;
        if (Full_Radio.IsChecked == true)
        {
            videoRadio = 0;
        }
        else if (Adaption_Radio.IsChecked == true)
        {
            videoRadio = 1;
        }
        else if (Stretch_Radio.IsChecked == true)
        {
            videoRadio = 2;
        }
        GenerateMatrix(gw, gh, viewModel.ThumbnailPath, videoRadio);
    }

    /// <summary>
    /// Resets the retry list and log and clears the grid and preview first, then sizes the tiles
    /// from the space available and builds the tile list off the UI thread before drawing it and
    /// the preview.
    /// </summary>
    private void GenerateMatrix(int? GW, int? GH, string imagePath, int imageRatio)
    {
        //重置
        ClearReUploadList();
        ClearUploadLog();
        Dispatcher.Invoke(() =>
        {
            viewModel.MatrixDeviceList = new ObservableCollection<DeviceModel>();
            PreviewImage.Source = null;
        });
        // With either dimension unset it stops here, leaving an empty grid and no preview.
        if (!GW.HasValue || !GH.HasValue)
        {
            return;
        }

        int gw = GW.Value;
        int gh = GH.Value;

        // A grid over the view model's maximum tile count shows a notice and stays empty; for
        // example, with a maximum of 100, a 11 × 10 grid (110 tiles) is rejected.
        if (gw * gh > viewModel.MaxMatrixSize)
        {
            DialogHelper.ShowInfo("string_msg_MatrixOverMax");
            return;
        }
        
        int width = (int)CuttingMatrixBorder.ActualWidth;
        int height = (int)CuttingMatrixBorder.ActualHeight;
        // The tile edge is the smaller of width/gw and height/gh so the whole grid fits, then
        // clamped to MaxSize and MinSize; e.g. a 600 × 400 border with gw 4 and gh 2 gives
        // min(150, 200) = 150. MinSize is applied last, so it wins if the two bounds conflict.
        int size1 = width / gw;
        int size2 = height / gh;
        int size = Math.Min(size1, size2);
        if (size > viewModel.MaxSize)
        {
            size = viewModel.MaxSize;
        }
        if (size < viewModel.MinSize)
        {
            size = viewModel.MinSize;
        }
        viewModel.DeviceSize = size;
        // Half the tile edge, by integer division (150 gives 75), goes to CalcOffset. Twice the
        // result, rounded to two places, becomes a negative item margin so neighbouring tiles
        // overlap; the wrap panel is shifted back by the same amount and the grid width loses one
        // offset per column.
        var finalRadius = size / 2;
        var finalOffset = Math.Round(2 * FFmpegHelper.CalcOffset(finalRadius), 2);
        viewModel.ItemMargin = new Thickness(-finalOffset, -finalOffset, 0, 0);
        viewModel.WrapPannelMargin = new Thickness(finalOffset, finalOffset, 0, 0);
        viewModel.MatrixWidth = viewModel.DeviceSize * gw - gw * finalOffset;

        //生成矩阵预览
         Task.Run(() =>
         {
             // Tiles are created row by row with Index counting from 1 across each row; with gw 3
             // and gh 2, (w1,h1) is 1, (w3,h1) is 3 and (w1,h2) is 4. Each tile starts with a
             // white border.
             IList<DeviceModel> matrixDeviceList = new List<DeviceModel>();
             int order = 1;
             for (int h = 1; h <= gh; h++)
             {
                 for (int w = 1; w <= gw; w++)
                 {
                     matrixDeviceList.Add(new DeviceModel
                     {
                         Gw = gw,
                         Gh = gh,
                         PositionW = w,
                         PositionH = h,
                         Index = order,
                         BorderSolidColorBrush = (SolidColorBrush)ResourceHelper.FindResource("color_brush_white")
                     });
                     order++;
                 }
             }
             // The tile collection and preview image are bound UI state, so both are set on the
             // dispatcher, and the preview is sized only after the new grid is in place.
             Dispatcher.Invoke(() =>
             {
                 viewModel.MatrixDeviceList = new ObservableCollection<DeviceModel>(matrixDeviceList);
                 ShowPreviewImage(gw, gh, imagePath, imageRatio);
             });
         });
    }

    /// <summary>
    /// Uploads tiles cut earlier. Input is checked on the UI thread; then a background task resets
    /// the log and retry list, sizes the latch to gw × gh, runs Upload and waits on the latch
    /// before re-enabling the controls.
    /// </summary>
    private void CuttedUploadClick(object sender, RoutedEventArgs e)
    {
        // Each run starts with an empty temp video folder and a cleared cancel flag.
        ClearVideoTmpDir();
        _IsCanceled = false;
        int? gw = CuttedGwCombobox.SelectedItem as int?;
        int? gh = CuttedGhCombobox.SelectedItem as int?;
        string? CuttedVideoName = CuttedFileCombobox.SelectedItem as string;
        string deviceType = CuttedDeviceTypeCombobox.SelectedItem as string;
        var cuttedVideo = viewModel.CuttedVideoList?.FirstOrDefault(video =>
            video.VideoName == CuttedVideoName
        );
        if (!gw.HasValue || !gh.HasValue || cuttedVideo == null || deviceType == null)
        {
            DialogHelper.ShowInfo("string_msg_completeInfo");
            return;
        }
        Task.Run(() =>
        {
            ClearUploadLog();
            ClearReUploadList();
            UpdateUploadState(true, false);
            // One count per tile: a tile whose preparation throws counts down in Upload's catch;
            // every other tile hands this latch to its DeviceUploadModel.
            countdownLatch = new CountdownLatch(gw.Value * gh.Value);
            Upload(gw.Value, gh.Value, deviceType, cuttedVideo.MatrixVideoSaveDir, cuttedVideo.VideoName, countdownLatch);
            countdownLatch.Wait();
            UpdateUploadState(false, true);
        });
    }

    private void CancelClick(object sender, RoutedEventArgs e)
    {
        Cancel();
    }

    /// <summary>
    /// Asks for confirmation first, and only a result that is exactly boolean true cancels. Each
    /// step has its own try so a failure in one does not skip the steps after it.
    /// </summary>
    private async void Cancel()
    {
        object showResult = await DialogHost.Show(new DialogMessage
        {
            DataContext = new DialogMessageViewModel
            {
                Msg = CANCEL_TIPS_MSG,
            }
        });
        if (showResult is true)
        {
            // Set before the permits are released, so a loop woken by that release already sees it
            // and returns.
            _IsCanceled = true;

            try
            {
                if (transcode != null)
                {
                    //取消裁剪
                    transcode.CancelCrop();
                }
            }
            catch (Exception)
            { 
            } 
            try
            {
                if (transcode != null)
                {
                    //取消转码
                    transcode.CancelTranscode();
                }
            }
            catch (Exception)
            { 
            }
            try
            {
                // Releases all six permits so a loop blocked in WaitOne wakes; an exception from
                // releasing more than the maximum is swallowed inside ReleaseSemaphore.
                ReleaseSemaphore(SemaphoreCount);
            }
            catch (Exception)
            { 
            }
            try
            {
                // Resets the shared latch that the background task is waiting on.
                countdownLatch?.Reset();
            }
            catch (Exception)
            { 
            }
        }
    }

    private void ClearLogClick(object sender, RoutedEventArgs e)
    {
        ClearUploadLog();
    }

    /// <summary>
    /// Retries the tiles on the retry list. With an empty list it returns before clearing the log,
    /// so the earlier run's messages stay visible.
    /// </summary>
    private void ReUploadClick(object sender, RoutedEventArgs e)
    {
        ClearVideoTmpDir();
        _IsCanceled = false;
        if (viewModel.ReUploadList.IsNullOrEmpty())
        {
            return;
        }
        ClearUploadLog();
        Task.Run(() =>
        {
            UpdateUploadState(true, false);
            // The list is copied before it is cleared, because tiles that fail again during this
            // retry are added back to the same view model list.
            IList<UploadModel> reUploadModels = new List<UploadModel>(viewModel.ReUploadList);
            ClearReUploadList();
            // The latch counts only the retried tiles, not the full grid.
            countdownLatch = new CountdownLatch(reUploadModels.Count);
            ReUpload(reUploadModels, countdownLatch);
            countdownLatch.Wait();
            UpdateUploadState(false, true);
        });
    }

    /// <summary>
    /// Same per-tile flow as Upload, but over earlier failures, each carrying its own position,
    /// grid size, type, video name and base folder. Progress is measured against the number of
    /// entries, not the grid size.
    /// </summary>
    private void ReUpload(IList<UploadModel> reUploadModels, CountdownLatch countdownLatch)
    {
        if (reUploadModels.IsNullOrEmpty())
        {
            return;
        }
        // The first entry only names the video on the progress line; every run clears the retry
        // list first, so all entries come from the same run.
        UploadModel uploadModel = reUploadModels[0];
        uploadList = new List<DeviceUploadModel>();
        UpdateProgress(uploadModel.VideoName, null, reUploadModels.Count);

        foreach (var reUploadModel in reUploadModels)
        {
            // Blocks while six tiles are in flight. The cancel check follows the wait, so a loop
            // woken by Cancel gives back the permit it just took, resets the latch and returns.
            UploadSemaphore.WaitOne();
            if (_IsCanceled)
            {
                ReleaseSemaphore();
                countdownLatch?.Reset();
                return;
            }
            int positionH = reUploadModel.PositionH;
            int positionW = reUploadModel.PositionW;
            int gw = reUploadModel.Gw;
            int gh = reUploadModel.Gh;
            try
            {
                var connectPool = ConnectPool.getInstance();
                // A tile placed in the stored matrix is addressed by its device number; otherwise
                // the pool is asked for the device at this position with the entry's type and the
                // page's sync group.
                DeviceModel? GUIDevice = viewModel.Matrix?.Devices?.FirstOrDefault(d => d.PositionH == positionH && d.PositionW == positionW);
                Device device;
                if (GUIDevice != null)
                {
                    device = connectPool.getDevice(GUIDevice.DeviceNo);
                }
                else
                {
                    device = connectPool.GetDevice(positionW, positionH, reUploadModel.DeviceType, SyncGroup);
                }

                // The zip name is derived from the tile position, as in Upload; clone mode uses a
                // random name instead.
                var zipName = OptionsBuilder.GetCropZipName(positionW, positionH);
                var destFile = OptionsBuilder.GetDownloadTmpPath(zipName);
                // A master device gets the tile video plus the audio file from MatrixAudioPath in
                // one zip; other devices, and the case where no device was found, get the video
                // only.
                if (device != null && device.IsMaster())
                {
                    var videoPath = OptionsBuilder.GetMatrixCropVideoPath(reUploadModel.VideoBaseDir, positionW, positionH);
                    var videoName = Path.GetFileNameWithoutExtension(reUploadModel.VideoName);
                    var audioPath = OptionsBuilder.MatrixAudioPath(reUploadModel.VideoBaseDir, videoName);
                    FileUtils.ZipArchive(destFile, videoPath, audioPath);
                    //压缩
                    var duration = FFmpegHelper.GetVideoDurationMilliSecond(videoPath);
                    var size = FileUtils.GetFizeSize(destFile);
                    // The device is sent a download URL for the zip together with the clip's
                    // duration in milliseconds and the zip's size.
                    var url = HttpHelper.GetDownloadURL(OptionsBuilder.GetVideoTmpRelativePath(zipName));
                    var _uploadModel = new UploadModel(positionW, positionH, gw, gh, reUploadModel.DeviceType, reUploadModel.VideoName, reUploadModels.Count, reUploadModel.VideoBaseDir)
                    {
                        Url = url,
                        ZipName = zipName,
                        Time = duration,
                        Size = size
                    };
                    DeviceUploadModel deviceUploadModel = new DeviceUploadModel(device, new DeviceUploadProgressEvent(DeviceUploadProgressEvent), _uploadModel, countdownLatch);
                    // Added under the lock the progress callback holds, so UpdateProgress never
                    // sums the list while it is being changed.
                    lock (_uploadProgressLock)
                    {
                        uploadList.Add(deviceUploadModel);
                    }
                    deviceUploadModel.Upload();
                }
                else
                {
                    var videoPath = OptionsBuilder.GetMatrixCropVideoPath(reUploadModel.VideoBaseDir, positionW, positionH);
                    FileUtils.ZipArchive(destFile, videoPath);
                    var duration = FFmpegHelper.GetVideoDurationMilliSecond(videoPath);
                    var size = FileUtils.GetFizeSize(destFile);
                    var url = HttpHelper.GetDownloadURL(OptionsBuilder.GetVideoTmpRelativePath(zipName));
                    var _uploadModel = new UploadModel(positionW, positionH, gw, gh, reUploadModel.DeviceType, reUploadModel.VideoName, reUploadModels.Count, reUploadModel.VideoBaseDir)
                    {
                        Url = url,
                        ZipName = zipName,
                        Time = duration,
                        Size = size
                    };
                    DeviceUploadModel deviceUploadModel = new DeviceUploadModel(device, new DeviceUploadProgressEvent(DeviceUploadProgressEvent), _uploadModel, countdownLatch);
                    lock (_uploadProgressLock)
                    {
                        uploadList.Add(deviceUploadModel);
                    }
                    deviceUploadModel.Upload();
                }
            }
            catch (Exception exception)
            {
                // Any failure while preparing this tile puts it back on the retry list, frees its
                // permit, counts the latch down and logs the exception text; the loop then
                // continues with the next entry.
                UploadModel _uploadModel = new UploadModel(positionW, positionH, gw, gh, reUploadModel.DeviceType, reUploadModel.VideoName, reUploadModels.Count, reUploadModel.VideoBaseDir);
                viewModel.AddReUploadModel(_uploadModel);
                ReleaseSemaphore();
                countdownLatch?.Signal();
                UpDateLog(null, null, new LogMsgModel() { Message = $"{positionH}-{positionW} {exception.Message}", IsSuccess = false });
            }
        }
    }

    /// <summary>
    /// Crops and then uploads on one background task. An incomplete input or a failed crop skips
    /// the upload and re-enables the controls straight away.
    /// </summary>
    private void UploadClick(object sender, RoutedEventArgs e)
    {
        ClearVideoTmpDir();
        _IsCanceled = false;
        ClearUploadLog();
        ClearReUploadList();

        //执行上传
        Task.Run(() =>
        {
            UpdateUploadState(true, false);

            var (cropResult, cropOptions) = DoCrop();
            if (cropResult)
            {
                int gw = cropOptions.matrixW;
                int gh = cropOptions.matrixH;
                // The grid size comes from the crop options DoCrop built, giving one latch count
                // per tile.
                countdownLatch = new CountdownLatch(gw * gh);
                CuttingUpload(cropOptions, countdownLatch);
                countdownLatch.Wait();
                UpdateUploadState(false, true);
            }
            else
            {
                UpdateUploadState(false, true);
            }
        });
    }

    /// <summary>
    /// Runs on the background task, so control values are read through the dispatcher. Returns
    /// (true, options) after a successful crop, or (false, null) when input is incomplete or the
    /// crop fails; the options' base folder is then the upload source.
    /// </summary>
    private (bool, CropOptions) DoCrop()
    {
        string deviceType = null;
        int? gwComboBox = null;
        int? ghComboBox = null;
        int? layerOverComboBox = null;
        bool FullRadioChecked = false;
        bool StretchRadioChecked = false;
        int videoRatio = 0;
        Dispatcher.Invoke(() =>
        {
            deviceType = CuttingDeviceType.SelectedItem as string;
            gwComboBox = CuttingGwComboBox.SelectedItem as int?;
            ghComboBox = CuttingGhComboBox.SelectedItem as int?;
            layerOverComboBox = CuttingLayerOver.SelectedItem as int?;
            // The radios are checked in the order Full, Stretch, Adaption and a later one
            // overwrites videoRatio, giving the same 0/2/1 codes used for the preview.
            if (Full_Radio.IsChecked == true)
            {
                FullRadioChecked = true;
                videoRatio = 0;
            }
            if (Stretch_Radio.IsChecked == true)
            {
                StretchRadioChecked = true;
                videoRatio = 2;
            }
            if (Adaption_Radio.IsChecked == true)
            {
                videoRatio = 1;
            }
        });
        var inputVideo = viewModel.CropFilePath;
        var validCuttingParameter = false;
        // The flag is set when any input is missing (type, gw, gh, overlap or source file) and
        // leads to the complete-info notice and a (false, null) result.
        if (string.IsNullOrEmpty(deviceType) || !gwComboBox.HasValue || !ghComboBox.HasValue || !layerOverComboBox.HasValue || inputVideo.IsNullOrEmpty())
        {
            validCuttingParameter = true;
        }
        if (validCuttingParameter)
        {
            // The notice must open on the UI thread because this method runs on the background
            // task.
            Dispatcher.Invoke(() =>
            {
                DialogHelper.ShowInfo("string_msg_completeInfo");
            });
            return (false, null);
        }
        var inputVideoName = Path.GetFileName(inputVideo);
        int gw = gwComboBox.Value;
        int gh = ghComboBox.Value;
        int layerOver = layerOverComboBox.Value;
        // The device type's single resolution value is passed as both width and height.
        var wirelessDevices = _appConfig.GetSupportWirelessDeviceType();
        int resolution = _appConfig.getByName(deviceType).resolution;
        CropOptions cropOptions = OptionsBuilder.buildMatrixOptions(resolution, resolution, gw , gh, inputVideo, inputVideoName, deviceType, videoRatio, 20, 0);
        cropOptions.overlay = layerOver;
        cropOptions.isStretch = StretchRadioChecked;
        cropOptions.isFullScreen = FullRadioChecked;
        // Device types the app config lists as wireless are cropped with motorMode set to 1.
        if (wirelessDevices.Contains(deviceType))
        {
            cropOptions.motorMode = 1;
        }
        // Output of the previous crop is cleared with errors ignored, and the three folders are
        // then created again.
        try
        {
            FileUtils.ClearDirectory(cropOptions.baseDire);
            FileUtils.ClearDirectory(cropOptions.matrixMaskDir);
            FileUtils.ClearDirectory(cropOptions.matrixCropDir);
        }
        catch (Exception)
        {
        }
        //创建文件夹
        FileUtils.CreateDir(cropOptions.baseDire);
        FileUtils.CreateDir(cropOptions.matrixMaskDir);
        FileUtils.CreateDir(cropOptions.matrixCropDir);

        //重置进度
        foreach (var device in viewModel.MatrixDeviceList)
        {
            // Tile borders go back to white before the crop so the upload can colour them again.
            device.BorderSolidColorBrush = COLOR_WHITE;
        }

        // A new instance per run, kept in the field so Cancel can stop this crop. Crop blocks
        // until it finishes and reports its steps through CropCallback.
        transcode = new TranscodeWithFFmpegBinary();
        transcode.cropCallback += CropCallback;
        var cropSuccess = transcode.Crop(cropOptions);
        // The mask folder is removed whatever the crop result; after a failed crop the whole base
        // folder is cleared as well, and clearing errors are only logged.
        try
        {
            FileUtils.ClearDirectory(cropOptions.matrixMaskDir);
        }catch(Exception e)
        {
            LogHelper.WriteLog(e);
        }

        if (cropSuccess)
        {
            return (true, cropOptions);
        }
        else
        {
            try
            {
                FileUtils.ClearDirectory(cropOptions.baseDire);
            }
            catch (Exception e1)
            {
                LogHelper.WriteLog(e1);
            }
            return (false, null);
        }
    }

    /// <summary>
    /// Uploading shows the progress area and Enabled unlocks the controls; runs start with (true,
    /// false) and end with (false, true).
    /// </summary>
    private void UpdateUploadState(bool uploading, bool enable)
    {
        viewModel.Uploading = uploading;
        viewModel.Enabled = enable;
    }

    /// <summary>
    /// Reads gw, gh and type again from the combos on the dispatcher; DoCrop has already checked
    /// that they were set.
    /// </summary>
    private void CuttingUpload(CropOptions options, CountdownLatch countdownLatch)
    {
        int gw = 0;
        int gh = 0;
        string deviceType = "";
        Dispatcher.Invoke(() =>
        {
            var gwItem = CuttingGwComboBox.SelectedItem as int?;
            var ghItem = CuttingGhComboBox.SelectedItem as int?;
            deviceType = CuttingDeviceType.SelectedItem as string;
            gw = gwItem.Value;
            gh = ghItem.Value;
        });

        // Uploads from the crop's base folder under the source video's file name.
        Upload(gw, gh, deviceType, options.baseDire, options.videoName, countdownLatch);
    }

    /// <summary>
    /// Walks the grid row by row with one permit per tile, so at most six tiles are being zipped or
    /// uploaded at once; their results arrive in DeviceUploadProgressEvent.
    /// </summary>
    private void Upload(int gw, int gh, string deviceType, string matrixVideoBasePath, string videoName, CountdownLatch countdownLatch)
    {
        // A new list per run keeps an earlier run's progress out of the sum; with it empty, the
        // first progress line shows 0 of gw × gh.
        uploadList = new List<DeviceUploadModel>();
        UpdateProgress(videoName, null, gw * gh);
        ConnectPool connectPool = ConnectPool.getInstance();
        for (int h = 1; h <= gh; h++)
        {
            for (int w = 1; w <= gw; w++)
            {
                UploadSemaphore.WaitOne();
                // The cancel check follows the wait, so a loop woken by Cancel's release returns
                // the permit it took, resets the latch and stops.
                if (_IsCanceled)
                {
                    ReleaseSemaphore();
                    countdownLatch?.Reset();
                    return;
                }
                try
                {
                    // A position in the stored matrix wins over a pool lookup by position, type
                    // and sync group.
                    DeviceModel? GUIDevice = viewModel.Matrix?.Devices?.FirstOrDefault(d => d.PositionH == h && d.PositionW == w);
                    Device device;
                    if (GUIDevice != null)
                    {
                        device = connectPool.getDevice(GUIDevice.DeviceNo);
                    }
                    else
                    {
                        device = connectPool.GetDevice(w, h, deviceType, SyncGroup);
                    }

                    var zipName = OptionsBuilder.GetCropZipName(w, h);
                    var destFile = OptionsBuilder.GetDownloadTmpPath(zipName);
                    // A master tile also carries the audio file named after the video without its
                    // extension; others get the tile video alone.
                    if (device != null && device.IsMaster())
                    {
                        var videoPath = OptionsBuilder.GetMatrixCropVideoPath(matrixVideoBasePath, w, h);
                        var videoName1 = Path.GetFileNameWithoutExtension(videoName);
                        var audioPath = OptionsBuilder.MatrixAudioPath(matrixVideoBasePath, videoName1);
                        
                        FileUtils.ZipArchive(destFile, videoPath, audioPath);
                        var duration = FFmpegHelper.GetVideoDurationMilliSecond(videoPath);
                        var size = FileUtils.GetFizeSize(destFile);
                        var url = HttpHelper.GetDownloadURL(OptionsBuilder.GetVideoTmpRelativePath(zipName));
                        var uploadModel = new UploadModel(w, h, gw, gh, deviceType, videoName, gw * gh, matrixVideoBasePath)
                        {
                            Url = url,
                            ZipName = zipName,
                            Time = duration,
                            Size = size
                        };
                        // The latch and the callback travel with the model; the callback frees
                        // this tile's permit once the tile reaches a final state.
                        DeviceUploadModel deviceUploadModel = new DeviceUploadModel(device, new DeviceUploadProgressEvent(DeviceUploadProgressEvent), uploadModel, countdownLatch);
                        lock (_uploadProgressLock)
                        {
                            uploadList.Add(deviceUploadModel);
                        }
                        deviceUploadModel.Upload();
                    }
                    else
                    {
                        var videoPath = OptionsBuilder.GetMatrixCropVideoPath(matrixVideoBasePath, w, h);
                        FileUtils.ZipArchive(destFile, videoPath);
                        var duration = FFmpegHelper.GetVideoDurationMilliSecond(videoPath);
                        var size = FileUtils.GetFizeSize(destFile);
                        var url = HttpHelper.GetDownloadURL(OptionsBuilder.GetVideoTmpRelativePath(zipName));
                        var uploadModel = new UploadModel(w, h, gw, gh, deviceType, videoName, gw * gh, matrixVideoBasePath)
                        {
                            Url = url,
                            ZipName = zipName,
                            Time = duration,
                            Size = size
                        };
                        DeviceUploadModel deviceUploadModel = new DeviceUploadModel(device, new DeviceUploadProgressEvent(DeviceUploadProgressEvent), uploadModel, countdownLatch);
                        lock (_uploadProgressLock)
                        {
                            uploadList.Add(deviceUploadModel);
                        }
                        deviceUploadModel.Upload();
                    }
                }
                catch (Exception)
                {
                    // Failures here are logged as file-not-found whatever their cause; the tile
                    // goes to the retry list, and its permit and latch count are released so the
                    // run can finish.
                    UploadModel uploadModel = new UploadModel(w, h, gw, gh, deviceType, videoName, gw * gh, matrixVideoBasePath);
                    viewModel.AddReUploadModel(uploadModel);
                    ReleaseSemaphore();
                    countdownLatch?.Signal();
                    UpDateLog(null, null, new LogMsgModel() { Message = $"{h}-{w} {FILE_NOT_FOUND}", IsSuccess = false });
                }
            }
        }
    }

    /// <summary>
    /// Runs on the dispatcher because LogList is a bound collection; it also zeroes progress and,
    /// with the list now empty, turns off the clear button.
    /// </summary>
    private void ClearUploadLog()
    {
        Dispatcher.Invoke(() =>
        {
            viewModel.LogList.Clear();
            viewModel.ProgressMessage = "";
            viewModel.Progress = 0;
            viewModel.LogClearable = !viewModel.LogList.IsNullOrEmpty();
        });
    }

    /// <summary>
    /// Maps crop states to the progress line and log: transcoding and per-tile cropping update the
    /// progress line, a finished tile also adds a success entry, and failure shows the fail text.
    /// Prepare is ignored.
    /// </summary>
    private void CropCallback(CropMessage cropMessage, CropOptions options)
    {
        switch (cropMessage.State)
        {
            case VideoStateEnum.Prepare:
                break;
            case VideoStateEnum.Transcoding:
                UpDateLog(cropMessage.Progress, TRANSCODING_MSG);
                break;
            case VideoStateEnum.Cropping:
                // The tile label is H-W, row first, matching the labels in the upload log.
                UpDateLog(cropMessage.Progress, $"{cropMessage.H}-{cropMessage.W} {CROPING_MSG}");
                if (cropMessage.CropResult == VideoStateEnum.Success)
                {
                    UpDateLog(cropMessage.Progress, $"{cropMessage.H}-{cropMessage.W} {CROP_SUCCESS_MSG}", new LogMsgModel() { Message = $"{cropMessage.H}-{cropMessage.W} {CROP_SUCCESS_MSG}", IsSuccess = true });
                }
                break;
            case VideoStateEnum.Fail:
                UpDateLog(null, CROP_FAIL_MSG);
                break;
        }
    }

    /// <summary>
    /// After a file is chosen, writes a JPEG thumbnail of it into the temp folder and redraws the
    /// preview; a cancelled dialog changes nothing.
    /// </summary>
    private void SelectFile(object sender, RoutedEventArgs e)
    {
        var fileName = FileHelper.OpenFileDialog();
        if (fileName != null)
        {
            viewModel.CropFilePath = fileName;
            viewModel.CropFileName = Path.GetFileName(fileName);

            var purefilename = Path.GetFileNameWithoutExtension(fileName);
            string ThumbnailTmpPath = FileUtils.GetTempDir();
            var ThumbnailName = purefilename + ".jpg";
            // The thumbnail name is the source's base name plus .jpg, e.g. clip.mp4 gives clip.jpg
            // in the temp folder.
            var ThumbnailPath = Path.Combine(ThumbnailTmpPath, ThumbnailName);
            viewModel.ThumbnailPath = ThumbnailPath;
            FFmpegHelper.thumbnail(fileName, viewModel.ThumbnailPath);
            CuttingShowPreviewImage();
            ClearReUploadList();
            ClearUploadLog();
        }
    }

    /// <summary>
    /// A mode radio change redraws only the preview, not the grid.
    /// </summary>
    private void OnRadioChecked(object sender, RoutedEventArgs e)
    {
        CuttingShowPreviewImage();
    }

    /// <summary>
    /// Uses the same radio-to-code mapping as CuttingGenerateMatrix.
    /// </summary>
    private void CuttingShowPreviewImage()
    {
        int? gw = CuttingGwComboBox.SelectedItem as int?;
        int? gh = CuttingGhComboBox.SelectedItem as int?;
        int videoRadio = 0;
        if (Full_Radio.IsChecked == true)
        {
            videoRadio = 0;
        }
        else if (Adaption_Radio.IsChecked == true)
        {
            videoRadio = 1;
        }
        else if (Stretch_Radio.IsChecked == true)
        {
            videoRadio = 2;
        }
        ShowPreviewImage(gw, gh, viewModel?.ThumbnailPath, videoRadio);
    }

    /// <summary>
    /// Sizes the preview with GetMeasure from the image dimensions, the grid and the tile edge,
    /// then applies the width and height for the mode: 0 full, 1 adaption, 2 stretch. An unset grid
    /// leaves the image untouched; a null or empty path clears it.
    /// </summary>
    private void ShowPreviewImage(int? gw, int? gh, string imagePath, int imageRatio)
    {
        try
        {
            if (!gw.HasValue || !gh.HasValue)
            {
                return;
            }
            int w = gw.Value;
            int h = gh.Value;
            int size = viewModel.DeviceSize;

            // 为空时，关闭预览
            if (imagePath.IsNullOrEmpty())
            {
                PreviewImage.Source = null;
                return;
            }
            // The image is loaded from the path as a URI.
            BitmapImage bitmapImage = new BitmapImage(new Uri(imagePath));
            var imageWidth = bitmapImage.Width;
            var imageHeight = bitmapImage.Height;
            var measureOption = FFmpegHelper.GetMeasure(imageWidth, imageHeight, w, h, size);

            if (imageRatio == 0)
            {
                PreviewImage.Source = bitmapImage;
                PreviewImage.Width = measureOption.FullW;
                PreviewImage.Height = measureOption.FullH;
                PreviewImage.Stretch = Stretch.Fill;
            }
            else if (imageRatio == 1)
            {
                // The adaption branch does not set Stretch, so the image keeps whatever Stretch
                // value was set on PreviewImage before.
                PreviewImage.Source = bitmapImage;
                PreviewImage.Width = measureOption.AdaptionW;
                PreviewImage.Height = measureOption.AdaptionH;
            }
            else if (imageRatio == 2)
            {
                PreviewImage.Source = bitmapImage;
                PreviewImage.Width = measureOption.StretchW;
                PreviewImage.Height = measureOption.StretchH;
                PreviewImage.Stretch = Stretch.Fill;
            }
        }
        catch (Exception)
        {
            // Rethrows unchanged, so image load errors reach the caller.
            throw;
        }
    }

    private void OnCloneDeviceTypeSelectChange(object sender, SelectionChangedEventArgs e)
    {
    }

    /// <summary>
    /// Stores the chosen path and resets the retry list and log; the video is transcoded only when
    /// upload is clicked.
    /// </summary>
    private void CloneSelectFile(object sender, RoutedEventArgs e)
    {
        var fileName = FileHelper.OpenFileDialog();
        if (fileName != null)
        {
            viewModel.CloneFilePath = fileName;
            ClearReUploadList();
            ClearUploadLog();
        }
    }

    private void OnCloneGwSelectChange(object sender, SelectionChangedEventArgs e)
    {
        CloneGenerateMatrix();
    }

    private void OnCloneGhSelectChange(object sender, SelectionChangedEventArgs e)
    {
        CloneGenerateMatrix();
    }

    /// <summary>
    /// Shares Cancel with the other modes.
    /// </summary>
    private async void CloneCancelClick(object sender, RoutedEventArgs e)
    {
        Cancel();
    }

    /// <summary>
    /// Resets the temp folder and cancel flag before validating and starting the clone run.
    /// </summary>
    private async void CloneUploadClick(object sender, RoutedEventArgs e)
    {
        ClearVideoTmpDir();
        _IsCanceled = false;
        CloneUploadTranscode();
    }

    /// <summary>
    /// Transcodes the chosen video once for the selected type, then uploads the result to every
    /// tile. Validation and option building run on the UI thread; transcoding and upload run on a
    /// background task that waits on a gw × gh latch.
    /// </summary>
    private void CloneUploadTranscode()
    {
        string DeviceType = CloneDeviceType.SelectedItem as string;
        int? GWComboBox = CloneGwComboBox.SelectedItem as int?;
        int? GHComboBox = CloneGhComboBox.SelectedItem as int?;
        bool validTranscode = false;
        // The flag is set when type, gw, gh or file is missing, and leads to the complete-info
        // notice.
        if (string.IsNullOrEmpty(DeviceType) || !GWComboBox.HasValue || !GHComboBox.HasValue || string.IsNullOrEmpty(viewModel.CloneFilePath))
        {
            validTranscode = true;
        }

        if (validTranscode)
        {
            DialogHelper.ShowInfo("string_msg_completeInfo");
            return;
        }

        int gw = GWComboBox.Value;
        int gh = GHComboBox.Value;
        var inputVideo = viewModel.CloneFilePath;
        var inputVideoName = viewModel.CloneFileName;

        DeviceConfig deviceConfig = _appConfig.getByName(DeviceType);
        // The device type's single resolution value is passed as both width and height, as in
        // DoCrop.
        TranscodeOptions options = OptionsBuilder.buildTranscodeOptions(deviceConfig.resolution, deviceConfig.resolution, inputVideo, inputVideoName, DeviceType, 0);
        transcode = new TranscodeWithFFmpegBinary();
        // The callback is attached to the new instance before the task starts, so every transcode
        // step reaches TranscodeCallback; Cancel reaches the instance through the field.
        transcode.transCodeCallback += TranscodeCallback;
        Task.Run(() =>
        {
            //重置进度
            foreach (var device in viewModel.MatrixDeviceList)
            {
                device.BorderSolidColorBrush = COLOR_WHITE;
            }
            //删除文件
            try
            {
                // Output of the previous transcode is cleared with errors ignored before the
                // output folder is created.
                FileUtils.ClearDirectory(OptionsBuilder.GetTranscodeVideoDir());
            }
            catch (Exception)
            {
            }
            //创建文件夹
            FileUtils.CreateDir(options.baseDire);
            UpdateUploadState(true, false);
            // Blocks until transcoding ends; a failed transcode only re-enables the controls.
            var transCodeSuccess = transcode.transcode(options);
            if (transCodeSuccess)
            {
                try
                {
                    countdownLatch = new CountdownLatch(gw * gh);
                    //上传
                    DoCloneUpload(gw, gh, DeviceType, options, countdownLatch);
                    countdownLatch.Wait();
                    UpdateUploadState(false, true);
                }
                catch (Exception)
                {
                    // An exception from the upload stage is logged as file-not-found.
                    UpDateLog(null, null, new LogMsgModel() { Message = FILE_NOT_FOUND ?? "", IsSuccess = false });
                }
            }
            else
            {
                UpdateUploadState(false, true);
            }
        });
    }

    /// <summary>
    /// Works like Upload, but every tile receives the same transcoded file. Each zip therefore gets
    /// a random UUID name instead of a position-based one, and VideoPath is stored on the model so
    /// a retry can zip the file again.
    /// </summary>
    private void DoCloneUpload(int gw, int gh, string deviceType, TranscodeOptions options
        , CountdownLatch countdownLatch)
    {
        uploadList = new List<DeviceUploadModel>();
        var videoName = options.videoName;
        UpdateProgress(videoName, null, gw * gh);
        for (int h = 1; h <= gh; h++)
        {
            for (int w = 1; w <= gw; w++)
            {
                UploadSemaphore.WaitOne();
                if (_IsCanceled)
                {
                    ReleaseSemaphore();
                    countdownLatch?.Reset();
                    return;
                }
                try
                {
                    var connectPool = ConnectPool.getInstance();
                    DeviceModel? GUIDevice = viewModel.Matrix?.Devices?.FirstOrDefault(d => d.PositionH == h && d.PositionW == w);
                    Device device;
                    if (GUIDevice != null)
                    {
                        device = connectPool.getDevice(GUIDevice.DeviceNo);
                    }
                    else
                    {
                        device = connectPool.GetDevice(w, h, deviceType, SyncGroup);
                    }

                    // A fresh random name per tile keeps the concurrent zips of the same file
                    // apart.
                    var zipName = Utils.GetSampleUUID() + ".zip";
                    if (device != null && device.IsMaster())
                    {
                        var destFile = OptionsBuilder.GetDownloadTmpPath(zipName);
                        // A master tile gets the transcoded video and its audio file; other tiles,
                        // and the no-device case, get the video only.
                        FileUtils.ZipArchive(destFile, options.targetPath, options.audioPath);
                        //压缩
                        var url = HttpHelper.GetDownloadURL(OptionsBuilder.GetVideoTmpRelativePath(zipName));
                        var duration = FFmpegHelper.GetVideoDurationMilliSecond(options.targetPath);
                        var size = FileUtils.GetFizeSize(destFile);
                        var uploadModel = new UploadModel(w, h, gw, gh, deviceType, videoName, gw * gh, options.baseDire)
                        {
                            Url = url,
                            ZipName = zipName,
                            Time = duration,
                            Size = size,
                            VideoPath = options.targetPath
                        };
                        DeviceUploadModel deviceUploadModel = new DeviceUploadModel(device, new DeviceUploadProgressEvent(DeviceUploadProgressEvent), uploadModel, countdownLatch);
                        lock (_uploadProgressLock)
                        {
                            uploadList.Add(deviceUploadModel);
                        }
                        deviceUploadModel.Upload();
                    }
                    else
                    {
                        var destFile = OptionsBuilder.GetDownloadTmpPath(zipName);
                        FileUtils.ZipArchive(destFile, options.targetPath);
                        //压缩
                        var url = HttpHelper.GetDownloadURL(OptionsBuilder.GetVideoTmpRelativePath(zipName));
                        var duration = FFmpegHelper.GetVideoDurationMilliSecond(options.targetPath);
                        var size = FileUtils.GetFizeSize(destFile);
                        var uploadModel = new UploadModel(w, h, gw, gh, deviceType, videoName, gw * gh, options.baseDire)
                        {
                            Url = url,
                            ZipName = zipName,
                            Time = duration,
                            Size = size,
                            VideoPath = options.targetPath
                        };
                        DeviceUploadModel deviceUploadModel = new DeviceUploadModel(device, new DeviceUploadProgressEvent(DeviceUploadProgressEvent), uploadModel, countdownLatch);
                        lock (_uploadProgressLock)
                        {
                            uploadList.Add(deviceUploadModel);
                        }
                        deviceUploadModel.Upload();
                    }
                }
                catch (Exception exception)
                {
                    // As in Upload: the tile goes on the retry list, frees its slot and counts the
                    // latch down, and the loop goes on with the next tile.
                    var uploadModel = new UploadModel(w, h, gw, gh, deviceType, videoName, gw * gh, options.baseDire) { VideoPath = options.targetPath };
                    viewModel.AddReUploadModel(uploadModel);
                    ReleaseSemaphore();
                    countdownLatch?.Signal();
                    UpDateLog(null, null, new LogMsgModel() { Message = $"{h}-{w} {exception.Message}", IsSuccess = false });
                }
            }
        }
    }

    /// <summary>
    /// Clears the temp video folder with errors ignored and then recreates it; every upload and
    /// retry click starts here.
    /// </summary>
    private void ClearVideoTmpDir()
    {
        try
        {
            FileUtils.ClearDirectory(OptionsBuilder.GetVideoTmpDir());
        }
        catch (Exception)
        {
        }
        //创建文件夹
        FileUtils.CreateDir(OptionsBuilder.GetVideoTmpDir());
    }

    /// <summary>
    /// Clone-mode retry: copies and clears the retry list, then resends each entry's stored
    /// VideoPath on a background task under a latch sized to the entries.
    /// </summary>
    private async void CloneReUploadClick(object sender, RoutedEventArgs e)
    {
        ClearVideoTmpDir();
        _IsCanceled = false;
        if (viewModel.ReUploadList.IsNullOrEmpty())
        {
            return;
        }
        ClearUploadLog();

        Task.Run(() =>
        {
            UpdateUploadState(true, false);
            IList<UploadModel> reUploadModels = new List<UploadModel>(viewModel.ReUploadList);
            ClearReUploadList();
            countdownLatch = new CountdownLatch(reUploadModels.Count);
            //执行上传
           CloneReUpload(reUploadModels, countdownLatch);
            countdownLatch.Wait();
            UpdateUploadState(false, true);
        });
    }

    /// <summary>
    /// The caller has checked that the list is not empty, so the first entry exists; it names the
    /// video on the progress line.
    /// </summary>
    private void CloneReUpload(IList<UploadModel> reUploadModels, CountdownLatch countdownLatch)
    {
        uploadList = new List<DeviceUploadModel>();
        UploadModel uploadModel = reUploadModels[0];
        UpdateProgress(uploadModel.VideoName, null, reUploadModels.Count);
        foreach (var model in reUploadModels)
        {
            UploadSemaphore.WaitOne();
            if (_IsCanceled)
            {
                ReleaseSemaphore();
                countdownLatch?.Reset();
                return;
            }
            try
            {
                var connectPool = ConnectPool.getInstance();
                DeviceModel? GUIDevice = viewModel.Matrix?.Devices?.FirstOrDefault(d => d.PositionH == model.PositionH && d.PositionW == model.PositionW);
                Device device;
                if (GUIDevice != null)
                {
                    device = connectPool.getDevice(GUIDevice.DeviceNo);
                }
                else
                {
                    device = connectPool.GetDevice(model.PositionW, model.PositionH, model.DeviceType, SyncGroup);
                }

                var zipName = Utils.GetSampleUUID() + ".zip";
                if (device != null && device.IsMaster())
                {
                    var destFile = OptionsBuilder.GetDownloadTmpPath(zipName);
                    // The audio path is rebuilt from the stored video path's base name and the
                    // entry's base folder through TranscodeAudioPath.
                    var videoName1 = Path.GetFileNameWithoutExtension(model.VideoPath);
                    var audioPath = OptionsBuilder.TranscodeAudioPath(model.VideoBaseDir, videoName1);
                    FileUtils.ZipArchive(destFile, model.VideoPath, audioPath);
                    //压缩
                    var url = HttpHelper.GetDownloadURL(OptionsBuilder.GetVideoTmpRelativePath(zipName));
                    var duration = FFmpegHelper.GetVideoDurationMilliSecond(model.VideoPath);
                    var size = FileUtils.GetFizeSize(destFile);
                    var _uploadModel = new UploadModel(model.PositionW, model.PositionH, model.Gw, model.Gh, model.DeviceType, model.VideoName, reUploadModels.Count, model.VideoBaseDir)
                    {
                        Url = url,
                        ZipName = zipName,
                        Time = duration,
                        Size = size,
                        VideoPath = model.VideoPath
                    };
                    DeviceUploadModel deviceUploadModel = new DeviceUploadModel(device, new DeviceUploadProgressEvent(DeviceUploadProgressEvent), _uploadModel, countdownLatch);
                    lock (_uploadProgressLock)
                    {
                        uploadList.Add(deviceUploadModel);
                    }
                    deviceUploadModel.Upload();
                }
                else
                {
                    var destFile = OptionsBuilder.GetDownloadTmpPath(zipName);
                    FileUtils.ZipArchive(destFile, model.VideoPath);
                    //压缩
                    var url = HttpHelper.GetDownloadURL(OptionsBuilder.GetVideoTmpRelativePath(zipName));
                    var duration = FFmpegHelper.GetVideoDurationMilliSecond(model.VideoPath);
                    var size = FileUtils.GetFizeSize(destFile);
                    var _uploadModel = new UploadModel(model.PositionW, model.PositionH, model.Gw, model.Gh, model.DeviceType, model.VideoName, reUploadModels.Count, model.VideoBaseDir)
                    {
                        Url = url,
                        ZipName = zipName,
                        Time = duration,
                        Size = size,
                        VideoPath = model.VideoPath
                    };
                    DeviceUploadModel deviceUploadModel = new DeviceUploadModel(device, new DeviceUploadProgressEvent(DeviceUploadProgressEvent), _uploadModel, countdownLatch);
                    lock (_uploadProgressLock)
                    {
                        uploadList.Add(deviceUploadModel);
                    }
                    deviceUploadModel.Upload();
                }
            }
            catch (Exception exception)
            {
                // As in ReUpload: the tile goes back on the retry list, frees its slot and counts
                // the latch down.
                var _uploadModel = new UploadModel(model.PositionW, model.PositionH, model.Gw, model.Gh, model.DeviceType, model.VideoName, reUploadModels.Count, model.VideoBaseDir) { VideoPath = model.VideoPath };
                viewModel.AddReUploadModel(_uploadModel);
                ReleaseSemaphore();
                countdownLatch?.Signal();
                UpDateLog(null, null, new LogMsgModel() { Message = $"{model.PositionH}-{model.PositionW} {exception.Message}", IsSuccess = false });
            }
        }
    }

    /// <summary>
    /// Called for each tile under the upload lock, so the retry list, permits and progress change
    /// together. Every final state frees the tile's permit: timeout, fail, missing device and
    /// offline device also put the tile on the retry list and colour it red, while success and
    /// already-present colour it green. Any other state only refreshes the progress line.
    /// </summary>
    private void DeviceUploadProgressEvent(int? progress, int downloadState, UploadModel uploadModel)
    {
        lock (_uploadProgressLock)
        {
            switch (downloadState)
            {
                case DeviceConstants.DownloadTimeout:
                    viewModel.AddReUploadModel(uploadModel);
                    ReleaseSemaphore();
                    UpdateProgress(uploadModel.VideoName, new LogMsgModel() { Message = $"{uploadModel.PositionH}-{uploadModel.PositionW} {uploadModel.VideoName} {UPLOADTIMEOUT_ERROR_MSG}", IsSuccess = false }, uploadModel.TotalCount);
                    var timeoutDevice = viewModel.MatrixDeviceList.FirstOrDefault(d => d.PositionH == uploadModel.PositionH && d.PositionW == uploadModel.PositionW);
                    // The tile is looked up by row and column in the shown grid; if none matches,
                    // only the border update is skipped.
                    if (timeoutDevice != null) timeoutDevice.BorderSolidColorBrush = COLOR_RED;

                    break;
                case DeviceConstants.DownloadFail:
                    viewModel.AddReUploadModel(uploadModel);
                    ReleaseSemaphore();
                    UpdateProgress(uploadModel.VideoName, new LogMsgModel() { Message = $"{uploadModel.PositionH}-{uploadModel.PositionW} {uploadModel.VideoName} {UPLOAD_FAIL_MSG}", IsSuccess = false }, uploadModel.TotalCount);
                    var failedDevice = viewModel.MatrixDeviceList.FirstOrDefault(d => d.PositionH == uploadModel.PositionH && d.PositionW == uploadModel.PositionW);
                    if (failedDevice != null) failedDevice.BorderSolidColorBrush = COLOR_RED;
                    break;

                case DeviceConstants.DownloadSucess:
                    ReleaseSemaphore();
                    UpdateProgress(uploadModel.VideoName, new LogMsgModel() { Message = $"{uploadModel.PositionH}-{uploadModel.PositionW} {uploadModel.VideoName} {UPLOAD_SUCCESS_MSG}", IsSuccess = true }, uploadModel.TotalCount);
                    var succeededDevice = viewModel.MatrixDeviceList.FirstOrDefault(d => d.PositionH == uploadModel.PositionH && d.PositionW == uploadModel.PositionW);
                    if (succeededDevice != null) succeededDevice.BorderSolidColorBrush = COLOR_GREEN;
                    break;

                // Already-present counts as success: the tile turns green and is not retried.
                case DeviceConstants.DownloadExist:
                    ReleaseSemaphore();
                    UpdateProgress(uploadModel.VideoName, new LogMsgModel() { Message = $"{uploadModel.PositionH}-{uploadModel.PositionW} {uploadModel.VideoName} {UPLOAD_EXIST_MSG}", IsSuccess = true }, uploadModel.TotalCount);
                    var existingDevice = viewModel.MatrixDeviceList.FirstOrDefault(d => d.PositionH == uploadModel.PositionH && d.PositionW == uploadModel.PositionW);
                    if (existingDevice != null) existingDevice.BorderSolidColorBrush = COLOR_GREEN;
                    break;

                case DeviceConstants.DownloadDeviceNotExistOrOffline:
                    viewModel.AddReUploadModel(uploadModel);
                    ReleaseSemaphore();
                    UpdateProgress(uploadModel.VideoName, new LogMsgModel() { Message = $"{uploadModel.PositionH}-{uploadModel.PositionW} {uploadModel.VideoName} {UPLOAD_FAIL_DEVICE_NOT_EXIST_OR_OFFLINE}", IsSuccess = false }, uploadModel.TotalCount);
                    var missingDevice = viewModel.MatrixDeviceList.FirstOrDefault(d => d.PositionH == uploadModel.PositionH && d.PositionW == uploadModel.PositionW);
                    if (missingDevice != null) missingDevice.BorderSolidColorBrush = COLOR_RED;
                    break;
                case DeviceConstants.DownloadDeviceOffline:
                    viewModel.AddReUploadModel(uploadModel);
                    ReleaseSemaphore();
                    UpdateProgress(uploadModel.VideoName, new LogMsgModel() { Message = $"{uploadModel.PositionH}-{uploadModel.PositionW} {uploadModel.VideoName} {UPLOAD_FAIL_DEVICE_OFFLINE}", IsSuccess = false }, uploadModel.TotalCount);
                    var offlineDevice = viewModel.MatrixDeviceList.FirstOrDefault(d => d.PositionH == uploadModel.PositionH && d.PositionW == uploadModel.PositionW);
                    if (offlineDevice != null) offlineDevice.BorderSolidColorBrush = COLOR_RED;
                    break;
                default:
                    UpdateProgress(uploadModel.VideoName, null, uploadModel.TotalCount);
                    break;
            }
        }
    }

    /// <summary>
    /// Releases one permit by default, or count permits. Any exception, such as releasing past the
    /// six-permit maximum, is swallowed, which lets Cancel release all six without knowing how many
    /// are held.
    /// </summary>
    private void ReleaseSemaphore(int? count = null)
    {
        try
        {
            UploadSemaphore.Release(count == null ? 1 : count.Value);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Averages UploadProgress over total rather than over the models started so far, so tiles not
    /// yet started count as 0; e.g. total 4 with progresses 100 and 50 gives 150 / 4 = 37.5, shown
    /// as 37.
    /// </summary>
    private void UpdateProgress(string videoName, LogMsgModel logMsg, int total)
    {
        double totalProgress = 0;
        foreach (var uploadItem in uploadList)
        {
            totalProgress += uploadItem.UploadProgress;
        }
        totalProgress = totalProgress * 1.0 / total;
        UpDateLog((int)totalProgress, $"{videoName + " " + UPLOAD_PROGRESS}", logMsg);
    }

    /// <summary>
    /// Success forces progress to 100 and failure leaves it unchanged; the file name on each line
    /// comes from CloneFileName.
    /// </summary>
    private void TranscodeCallback(VideoStateEnum transcodeStateEnum, int? progress, TranscodeOptions options)
    {
        switch (transcodeStateEnum)
        {
            case VideoStateEnum.Prepare:
                UpDateLog(0, $"{viewModel.CloneFileName} {TRANSCODING_MSG}");
                break;
            case VideoStateEnum.InProgress:
                UpDateLog(progress, $"{viewModel.CloneFileName} {TRANSCODING_MSG}");
                break;
            case VideoStateEnum.Success:
                UpDateLog(100, $"{viewModel.CloneFileName} {TRANSCODE_SUCCESS_MSG}");
                break;
            case VideoStateEnum.Fail:
                UpDateLog(null, $"{viewModel.CloneFileName} {TRANSCODE_FAIL_MSG}");
                break;
        }
    }

    #region 日志上传进度

    /// <summary>
    /// Sets progress and message only when they are given, leaving the current values for null, and
    /// appends a log entry on the dispatcher, scrolling to the newest entry.
    /// </summary>
    private void UpDateLog(int? progress, string ProgressMessage, LogMsgModel logMsg = null)
    {
        if (progress.HasValue)
        {
            viewModel.Progress = progress.Value;
        }
        if (ProgressMessage != null)
        {
            viewModel.ProgressMessage = ProgressMessage;
        }
        if (logMsg != null)
        {
            Dispatcher.Invoke(() =>
            {
                viewModel.LogList.Add(logMsg);
                if (viewModel.LogList.Count > 0)
                {
                    Log_ListView.ScrollIntoView(Log_ListView.Items[Log_ListView.Items.Count - 1]);
                }
            });
        }
        // The clear button follows whether the log has entries.
        viewModel.LogClearable = !viewModel.LogList.IsNullOrEmpty();
    }

    #endregion
}
