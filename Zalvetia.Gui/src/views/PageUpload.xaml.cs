/*
 * A WPF page that sends one chosen video to one device: the user picks a file, sees its thumbnail
 * sized for the device under one of three fit modes, and starts an upload. TransCode runs on a
 * background task, where a new transcoder converts the video, its output video and audio are
 * zipped, and a download URL with the zip's duration and size goes into an UploadModel handed to
 * DeviceUploadModel. The transcoder and the device upload report back through TranscodeCallback
 * and DeviceUploadProgressEvent, which feed progress, messages and log entries into the view model
 * through UpDateLog. The cancel flag, the current transcoder and the last failed UploadModel are
 * shared between the button handlers and the background task, and the cached localized messages
 * are refreshed while the page is loaded.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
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
using Zalvetia.Gui.resources;
using Cs.Http;
using MaterialDesignThemes.Wpf;
using Microsoft.Extensions.Logging;
using ResourceKey = Zalvetia.Gui.resources.ResourceKey;

namespace Zalvetia.Gui.views
{
    /// <summary>
    /// PageUpload.xaml 的交互逻辑
    /// </summary>
    public partial class PageUpload : Page
    {
        private ILogger logger = LogHelper.getLogger();

        /// <summary>
        /// Set to true only by a confirmed CancelClick and reset to false by UploadClick and
        /// ReUploadClick before any new work starts; the background task in TransCode reads it from
        /// another thread.
        /// </summary>
        private bool _IsCanceled = false;
        private PageUploadViewModel viewModel;
        private IAppConfig _appConfig;
        /// <summary>
        /// Null until the first TransCode call, then replaced with a fresh
        /// TranscodeWithFFmpegBinary on every upload, so each new instance gets its own callback
        /// subscription.
        /// </summary>
        private ITranscode transcode;
        private ICsDbContext _dbContext;
        
        /// <summary>
        /// Localized messages read once at construction; OnLanguageChange rereads the same keys, so
        /// only messages built after a change use the new language, and log entries already added
        /// keep their old text.
        /// </summary>
        private string TranscodingMsg = (string)ResourceHelper.FindResource(ResourceKey.string_transcoding);
        private string UploadTimeOutMsg = (string)ResourceHelper.FindResource(ResourceKey.string_msg_Timeout);
        private string CancelTipsMsg = (string)ResourceHelper.FindResource(ResourceKey.string_msg_CancelTips);
        private string UploadSuccessMsg = (string)ResourceHelper.FindResource(ResourceKey.string_msg_UploadSuccess);
        private string UploadFailMsg = (string)ResourceHelper.FindResource(ResourceKey.string_msg_UploadFail);
        private string UploadExistMsg = (string)ResourceHelper.FindResource(ResourceKey.string_msg_UploadExist);
        private string TranscodeSuccessMsg = (string)ResourceHelper.FindResource(ResourceKey.string_transcodeSuccess);
        private string TranscodeFailMsg = (string)ResourceHelper.FindResource(ResourceKey.string_transcodeFail);
        private string UploadProgress = (string)ResourceHelper.FindResource(ResourceKey.string_msg_UploadProgress);
        private string UploadFailDeviceNotExistOrOffline = (string)ResourceHelper.FindResource(ResourceKey.string_msg_UploadFail_DeviceNotExistOrOffline);
        private string UploadFailDeviceOffline = (string)ResourceHelper.FindResource(ResourceKey.string_label_deviceOffline);
        
        private string _DeviceNo;
        /// <summary>
        /// Looked up once in InitViewModel by _DeviceNo; its config gives the transcode resolution
        /// and it is the target of both the first upload and any re-upload.
        /// </summary>
        private Device _Device;
        /// <summary>
        /// Holds the UploadModel from the last timeout, failure or offline report so ReUploadClick
        /// can resend it; a success does not clear it.
        /// </summary>
        private UploadModel? _ReuploadModel;

        public PageUpload(string deviceNo)
        {
            // _DeviceNo must be set before InitViewModel reads it, and the view model is made the
            // DataContext before InitializeComponent loads the XAML, so bindings resolve against
            // it from the start.
            _DeviceNo = deviceNo;
            NavigationEvent.PostNavigation(ResourceKey.string_pageUpload);
            InitViewModel();
            InitializeComponent();
        }

        private void InitViewModel()
        {
            _appConfig = new CacheAppConfig();
            _dbContext = CsDbFactory.CreateDbContext();
            viewModel = new PageUploadViewModel();
            this.DataContext = viewModel;
            _Device = ConnectPool.getInstance().getDevice(_DeviceNo);
        }
        private void Page_UnLoaded(object sender, RoutedEventArgs e)
        {
            // EventService.LanguageChangeEvent is reached through the type name, so it is a static
            // event; removing the handler here keeps it from holding on to this page after it
            // leaves the screen.
            EventService.LanguageChangeEvent -= OnLanguageChange;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            EventService.LanguageChangeEvent += OnLanguageChange;
            // Measured here because ActualWidth and ActualHeight are only filled in after layout;
            // ShowPreviewImage sizes the preview from this value.
            viewModel.DeviceSize = CalcDeviceSize();
        }
        private void OnLanguageChange()
        {
            TranscodingMsg = (string)ResourceHelper.FindResource(ResourceKey.string_transcoding);
            UploadTimeOutMsg = (string)ResourceHelper.FindResource(ResourceKey.string_msg_Timeout);
            CancelTipsMsg = (string)ResourceHelper.FindResource(ResourceKey.string_msg_CancelTips);
            UploadSuccessMsg = (string)ResourceHelper.FindResource(ResourceKey.string_msg_UploadSuccess);
            UploadFailMsg = (string)ResourceHelper.FindResource(ResourceKey.string_msg_UploadFail);
            UploadExistMsg = (string)ResourceHelper.FindResource(ResourceKey.string_msg_UploadExist);
            TranscodeSuccessMsg = (string)ResourceHelper.FindResource(ResourceKey.string_transcodeSuccess);
            TranscodeFailMsg = (string)ResourceHelper.FindResource(ResourceKey.string_transcodeFail);
            UploadProgress = (string)ResourceHelper.FindResource(ResourceKey.string_msg_UploadProgress);
            UploadFailDeviceNotExistOrOffline = (string)ResourceHelper.FindResource(ResourceKey.string_msg_UploadFail_DeviceNotExistOrOffline);
            UploadFailDeviceOffline = (string)ResourceHelper.FindResource(ResourceKey.string_label_deviceOffline);
        }
        /// <summary>
        /// Returns half of the smaller side of the display area, truncated to whole units; for
        /// example an 800 by 600 area gives min(400, 300) = 300.
        /// </summary>
        private int CalcDeviceSize()
        {
            int containerWidth = (int)ShowDeviceArea.ActualWidth;
            int containerHeight = (int)ShowDeviceArea.ActualHeight;
            int size1 = containerWidth / 2;
            int size2 = containerHeight / 2;
            return Math.Min(size1, size2);
        }

        private void Goback(object sender, RoutedEventArgs e)
        {
            this.NavigationService.GoBack();
        }

        private void UploadClick(object sender, RoutedEventArgs e)
        {
            // Each upload starts from an empty log, a cleared cancel flag and the initial state
            // before transcoding begins.
            ClearUploadLog();
            _IsCanceled = false;
            viewModel.UploadState = viewModel.UploadInit;
            TransCode();
        }

        private void TransCode()
        {
            // The device resolution is passed as both width and height, so the transcode target is
            // square.
            int resolution = _Device.DeviceConfig.resolution;
            string deviceType = _Device.getDeviceType();
            int ratio = GetRatio();
            TranscodeOptions options = OptionsBuilder.buildTranscodeOptions(resolution, resolution, viewModel.FilePath, viewModel.FileName, deviceType, ratio);
            // A new transcoder per upload means the callback is attached once to each instance,
            // not added again to an old one.
            transcode = new TranscodeWithFFmpegBinary();
            transcode.transCodeCallback += TranscodeCallback;
            Task.Run(() =>
            {
                try
                {
                    // Clearing earlier transcode output is best effort: a failure here is ignored
                    // and the transcode still runs.
                    FileUtils.ClearDirectory(OptionsBuilder.GetTranscodeVideoDir());
                }
                catch (Exception _)
                {
                }

                try
                {
                    FileUtils.CreateDir(options.baseDire);
                    UpdateUploadState(true);
                    // A cancel confirmed after the transcode, or while zipping, stops the upload.
                    if (transcode.transcode(options) && !_IsCanceled)
                    {
                        // A new UUID per zip keeps repeated uploads of the same video from
                        // overwriting each other in the base directory.
                        string zipName = Utils.GetSampleUUID() + ".zip";
                        string zipPath = System.IO.Path.Combine(options.baseDire, zipName);
                        // The zip carries both the transcoded video and the separate audio file
                        // named in the options.
                        FileUtils.ZipArchive(zipPath, new string[]{options.targetPath, options.audioPath});
                        var relativePath = OptionsBuilder.TranscodeVideoRelativeZipPath(options.relativeDir, zipName);
                        // The upload model carries this URL rather than the file; duration is
                        // measured on the transcoded video, while size is measured on the zip.
                        var url = HttpHelper.GetDownloadURL(relativePath);
                        var time = FFmpegHelper.GetVideoDurationMilliSecond(options.targetPath);
                        var size = FileUtils.GetFizeSize(zipPath);
                        var videoName = options.videoName;
                        if (!_IsCanceled)
                        {
                            upload(zipName, url, time, size, videoName);
                        }
                    }
                    else
                    {
                        // Reached when the transcoder returns false or a cancel was already
                        // confirmed; only the busy flag is cleared here, and any failure text
                        // comes from TranscodeCallback's Fail case.
                        UpdateUploadState(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from creating the directory, transcoding, zipping or starting
                    // the upload ends up here as one failed log line that includes the exception
                    // message.
                    UpDateLog(progress: null, ProgressMessage: null,
                        logMsg: new LogMsgModel() { Message = viewModel.FileName + " " + UploadFailMsg + ", " + ex.Message, IsSuccess = false });
                    UpdateUploadState(false);
                }
            });
        }

        private void TranscodeCallback(VideoStateEnum transcodeStateEnum, int? progress, TranscodeOptions? options)
        {
            // Transcoding resets the bar to 0 and InProgress passes the reported value; Success
            // and Fail only append a log entry and leave the progress bar as it was. Other enum
            // values are ignored.
            switch (transcodeStateEnum)
            {
                case VideoStateEnum.Transcoding:
                    UpDateLog(progress: 0, ProgressMessage: viewModel.FileName + " " + TranscodingMsg, logMsg: null);
                    break;
                case VideoStateEnum.InProgress:
                    UpDateLog(progress: progress, ProgressMessage: viewModel.FileName + " " + TranscodingMsg, logMsg: null);
                    break;
                case VideoStateEnum.Success:
                    UpDateLog(progress: null, ProgressMessage: null,
                        logMsg: new LogMsgModel() { Message = viewModel.FileName + " " + TranscodeSuccessMsg, IsSuccess = true });
                    break;
                case VideoStateEnum.Fail:
                    UpDateLog(progress: null, ProgressMessage: null,
                        logMsg: new LogMsgModel() { Message = viewModel.FileName + " " + TranscodeFailMsg, IsSuccess = false });
                    break;
            }
        }

        private void upload(string zipName, string url, long time, long size, string videoName)
        {
            // Of the constructor arguments only videoName comes from the caller; the URL, zip
            // name, duration and size are set afterwards from the finished zip.
            UploadModel uploadModel = new UploadModel(1,1, 1, 1, "", videoName, 1, "");
            uploadModel.Url = url;
            uploadModel.ZipName = zipName;
            uploadModel.Time = time;
            uploadModel.Size = size;
            DeviceUploadModel? deviceUploadModel =
                new DeviceUploadModel(_Device, DeviceUploadProgressEvent, uploadModel, null);
            deviceUploadModel.Upload();
            // Runs after Upload returns and shows the upload message at 0 percent in place of the
            // last transcoding progress.
            UpDateLog(0, viewModel.FileName + " " + UploadProgress, null);
        }
        
        private void DeviceUploadProgressEvent(int? progress, int downloadState, UploadModel? uploadModel)
        {
            // Timeout, fail, not-exist-or-offline and offline are handled alike: the model is kept
            // for ReUploadClick, the state becomes failure, one log line is added and the busy
            // flag is cleared; only the message differs.
            switch (downloadState)
            {
                case DeviceConstants.DownloadTimeout:
                    _ReuploadModel = uploadModel;
                    viewModel.UploadState = viewModel.UploadFailure;
                    UpDateLog(progress: null, ProgressMessage: null,
                        logMsg: new LogMsgModel() { Message = viewModel.FileName + " " + UploadTimeOutMsg, IsSuccess = false });
                    UpdateUploadState(false);
                    break;
                case DeviceConstants.DownloadFail:
                    _ReuploadModel = uploadModel;
                    viewModel.UploadState = viewModel.UploadFailure;
                    UpDateLog(progress: null, ProgressMessage: null,
                        logMsg: new LogMsgModel() { Message = viewModel.FileName + " " + UploadFailMsg, IsSuccess = false });
                    UpdateUploadState(false);
                    break;
                // Success fills the bar to 100 and shows the success text both as the progress
                // message and as a log line.
                case DeviceConstants.DownloadSucess:
                    viewModel.UploadState = viewModel.UploadSuccess;
                    UpDateLog(progress: 100, ProgressMessage: viewModel.FileName + " " + UploadSuccessMsg,
                        logMsg: new LogMsgModel() { Message = viewModel.FileName + " " + UploadSuccessMsg, IsSuccess = true });
                    UpdateUploadState(false);
                    break;
                case DeviceConstants.DownloadExist:
                    // An already existing file also counts as success at 100 percent, but it only
                    // adds a log line and leaves the progress message unchanged.
                    viewModel.UploadState = viewModel.UploadSuccess;
                    UpDateLog(progress: 100, ProgressMessage: null,
                        logMsg: new LogMsgModel() { Message = viewModel.FileName + " " + UploadExistMsg, IsSuccess = true });
                    UpdateUploadState(false);
                    break;
                case DeviceConstants.DownloadDeviceNotExistOrOffline:
                    _ReuploadModel = uploadModel;
                    viewModel.UploadState = viewModel.UploadFailure;
                    UpDateLog(progress: null, ProgressMessage: null,
                        logMsg: new LogMsgModel() { Message = viewModel.FileName + " " + UploadFailDeviceNotExistOrOffline, IsSuccess = false });
                    UpdateUploadState(false);
                    break;
                case DeviceConstants.DownloadDeviceOffline:
                    _ReuploadModel = uploadModel;
                    viewModel.UploadState = viewModel.UploadFailure;
                    UpDateLog(progress: null, ProgressMessage: null,
                        logMsg: new LogMsgModel() { Message = viewModel.FileName + " " + UploadFailDeviceOffline, IsSuccess = false });
                    UpdateUploadState(false);
                    break;
                default:
                    // Any other state value is treated as a progress report, so a state not listed
                    // above still moves the bar.
                    UpDateLog(progress: progress, ProgressMessage: viewModel.FileName + " " + UploadProgress, logMsg: null);
                    break;
            }
        }

        /// <summary>
        /// Only a true dialog result cancels, and the cancel reaches
        /// only the transcoder held in the transcode field.
        /// </summary>
        private async void CancelClick(object sender, RoutedEventArgs e)
        {
            var dialogVm = new DialogMessageViewModel()
            {
                Msg = CancelTipsMsg
            };
            var dialog = new DialogMessage();
            dialog.DataContext = dialogVm;
            
            var result = await DialogHost.Show(dialog);
            // DialogHost.Show returns an object; a null result, such as a dialog closed without a
            // value, leaves the upload running, while a non-null result is cast to bool.
            if (result != null && (bool)result)
            {
                // The flag is set before the transcoder is told to stop, so the background task
                // sees the cancel even if CancelTranscode throws.
                _IsCanceled = true;
                UpdateUploadState(false);
                try
                {
                    // Any exception from stopping the transcoder is swallowed, so the cancel still
                    // ends with the page marked as not uploading.
                    transcode?.CancelTranscode();
                }
                catch (Exception ex)
                {
                }
            }
        }
        private void ClearLogClick(object sender, RoutedEventArgs e)
        {
            ClearUploadLog();
        }

        private void ReUploadClick(object sender, RoutedEventArgs e)
        {
            // Nothing happens until an earlier upload has failed and left a model behind.
            if (_ReuploadModel == null)
            {
                return;
            }
            ClearUploadLog();
            _IsCanceled = false;
            viewModel.UploadState = viewModel.UploadInit;

            // A fresh UploadModel is built from the stored values, so the zip and URL from the
            // earlier transcode are resent without transcoding again.
            UploadModel uploadModel = new UploadModel(1,1, 1, 1, "", _ReuploadModel.VideoName, 1, "");
            uploadModel.Url = _ReuploadModel.Url;
            uploadModel.ZipName = _ReuploadModel.ZipName;
            uploadModel.Time = _ReuploadModel.Time;
            uploadModel.Size = _ReuploadModel.Size;

            DeviceUploadModel? deviceUploadModel =
                new DeviceUploadModel(_Device, DeviceUploadProgressEvent, uploadModel, null);
            // Unlike upload, the busy flag and progress message are set before Upload is called,
            // so a result reported during Upload is not overwritten by them.
            UpdateUploadState(true);
            UpDateLog(0, viewModel.FileName + " " + UploadProgress, null);
            deviceUploadModel.Upload();
        }

        private void UpdateUploadState(bool uploading)
        {
            viewModel.Uploading = uploading;
        }

        /// <summary>
        /// A null argument leaves that part of the view model unchanged, so callers pass only what
        /// they want to update.
        /// </summary>
        private void UpDateLog(int? progress, string? ProgressMessage, LogMsgModel? logMsg)
        {
            if (progress.HasValue)
            {
                viewModel.Progress = (int)progress;
            }
            if (ProgressMessage != null)
            {
                viewModel.ProgressMessage = ProgressMessage;
            }
            if (logMsg != null)
            {
                // Progress and message are assigned on the calling thread, which may be the
                // worker; only the LogList addition is sent to the UI thread through
                // Dispatcher.Invoke.
                Dispatcher.Invoke(() =>
                {
                    viewModel.LogList.Add(logMsg);
                });
            }
            // Recomputed on every call, so the clear button follows whether the log holds any
            // entry.
            viewModel.LogClearable = !viewModel.LogList.IsNullOrEmpty();
        }

        private void ClearUploadLog()
        {
            // The whole reset runs on the UI thread, as it may be called from UploadClick or
            // SelectFile.
            Dispatcher.Invoke(() =>
            {
                viewModel.LogList.Clear();
                viewModel.ProgressMessage = "";
                viewModel.Progress = 0;
                viewModel.LogClearable = !viewModel.LogList.IsNullOrEmpty();
            });
        }
        private void SelectFile(object sender, RoutedEventArgs e)
        {
            // A null path means no file was chosen, and the page keeps its current file, preview
            // and log.
            string? filePath = FileHelper.OpenFileDialog();
            if (filePath != null)
            {
                viewModel.FilePath = filePath;
                viewModel.FileName = System.IO.Path.GetFileName(filePath);
                string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
                string tempDirectory = FileUtils.GetTempDir();
                // The thumbnail is named after the video without its extension and stored in the
                // temp directory, so C:\a\clip.mp4 and C:\b\clip.mov both map to clip.jpg there.
                string thumbnailName = fileName + ".jpg";
                string thumbPath = System.IO.Path.Combine(tempDirectory, thumbnailName);
                viewModel.ThumbnailPath = thumbPath;
                FFmpegHelper.thumbnail(filePath, viewModel.ThumbnailPath);
                
                // The preview is drawn after FFmpegHelper.thumbnail returns, and the log from a
                // previous file is cleared.
                this.ShowPreviewImage();
                ClearUploadLog();
            }
        }

        /// <summary>
        /// Switching the fit mode redraws the preview so it matches the mode the next transcode
        /// will use.
        /// </summary>
        private void OnRadioChecked(object sender, RoutedEventArgs e)
        {
            this.ShowPreviewImage();
        }

        /// <summary>
        /// Maps Full to 0, Adaption to 1 and Stretch to 2; with no button checked it returns 0. The
        /// same number goes to OptionsBuilder for the transcode and to ShowPreviewImage for the
        /// preview.
        /// </summary>
        private int GetRatio()
        {
            int radio = 0;
            if (Full_Radio.IsChecked == true)
            {
                radio = 0;
            }else if (Adaption_Radio.IsChecked == true)
            {
                radio = 1;
            }else if (Stretch_Radio.IsChecked == true)
            {
                radio = 2;
            }
            return radio;
        }
        private void ShowPreviewImage()
        {
            int radio = GetRatio();

            string? imagePath = viewModel.ThumbnailPath;
            try
            {
                int deviceSize = viewModel.DeviceSize;
                // Without a thumbnail, the preview is cleared.
                if (string.IsNullOrEmpty(imagePath))
                {
                    PreviewImage.Source = null;
                    return;
                };
                // BitmapImage.Width and Height are in device-independent units, so the sizes
                // handed to GetMeasure depend on the image's DPI as well as its pixel count.
                BitmapImage bitmapImage = new BitmapImage(new Uri(imagePath));
                var imgWidth = bitmapImage.Width;
                var imgHeight = bitmapImage.Height;
                // GetMeasure receives the image size and DeviceSize and returns a width and height
                // pair for each of the three fit modes.
                MeasureOption option = FFmpegHelper.GetMeasure(imgWidth, imgHeight, deviceSize);
                if (radio == 0)
                {
                    PreviewImage.Source = bitmapImage;
                    PreviewImage.Width = option.FullW;
                    PreviewImage.Height = option.FullH;
                    // Every mode uses Stretch.Fill, so the width and height chosen from the
                    // measure alone decide how the image is scaled and shaped.
                    PreviewImage.Stretch = Stretch.Fill;
                }else if (radio == 1)
                {
                    PreviewImage.Source = bitmapImage;
                    PreviewImage.Width = option.AdaptionW;
                    PreviewImage.Height = option.AdaptionH;
                    PreviewImage.Stretch = Stretch.Fill;
                }
                else if (radio == 2)
                {
                    PreviewImage.Source = bitmapImage;
                    PreviewImage.Width = option.StretchW;
                    PreviewImage.Height = option.StretchH;
                    PreviewImage.Stretch = Stretch.Fill;
                }
            }
            catch (Exception e)
            {
                // Errors are rethrown unchanged, so a bad thumbnail path or image reaches the
                // calling event handler.
                throw;
            }
        }
    }
}
