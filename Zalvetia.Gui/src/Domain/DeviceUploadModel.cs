/*
 * Drives one device through a download command and turns its outcome into a single report. Upload
 * registers an offline handler and a progress handler on the Device, sends the download command
 * built from UploadModel, and stamps the start time. The device's progress callbacks, its offline
 * event and a periodic stall check all funnel into OnDeviceUploadProgress under one lock. The
 * first terminal state clears the device's uploading flag, stops the timer, invokes the progress
 * callback and signals the optional latch, while any unlisted state is treated as a progress step.
 */
using Cs.Common;
using Zalvetia.Core.connectivity;
using System;
using System.Threading;

namespace Zalvetia.Gui.Domain
{
    /**
     * 设备因模式升级的model，为了方便统计每个设备的升级状态
     */
    class DeviceUploadModel
    {
        /// <summary>
        /// May be null: Upload treats a null device as an immediate failure, and every terminal
        /// branch checks it before touching the device.
        /// </summary>
        private Device Device { get; set; }

        /// <summary>
        /// Local time in seconds of the last progress report or of the Upload call; 0 means the
        /// upload has not started, which keeps the stall check idle.
        /// </summary>
        private long UploadProgressTimeOffset { get; set; }

        /// <summary>
        /// Timer handle from ScheduleExecutor, cancelled through CancelMonitor when the upload
        /// reaches a terminal state.
        /// </summary>
        private Timer UploadMonitor;

        public int positionW { get; set; }

        public int positionH { get; set; }

        /// <summary>
        /// Callback receiving the progress (null when unknown), the state code and the UploadModel;
        /// every invocation uses a null-conditional call, so it may be left null.
        /// </summary>
        private event DeviceUploadProgressEvent DeviceUploadProgressEvent;

        /// <summary>
        /// Last reported progress; stays null until a progress report arrives and is forced to 100
        /// on SUCCEED and SYNCHRONIZAFAILED.
        /// </summary>
        private int? Porgress { get; set; }

        /// <summary>
        /// Supplies the arguments of the download command and is passed back in each callback.
        /// </summary>
        private UploadModel UploadModel { get; set; }

        /// <summary>
        /// Reads as 0 before any progress report arrives.
        /// </summary>
        public int UploadProgress
        {
            get
            {
                if (Porgress != null) return (int)Porgress;
                else return 0;
            }

        }

        /// <summary>
        /// One-shot guard checked under _lock, so the callback and the latch fire for the first
        /// terminal state only, even when the timer and a device event arrive together.
        /// </summary>
        private bool IsUploadComplete = false;

        /// <summary>
        /// Optional; when given it is signalled at most once, on the first terminal state, so a
        /// caller waiting on several devices can count the finished ones whatever the outcome.
        /// </summary>
        private CountdownLatch CountdownLatch;

        /// <summary>
        /// Serialises the timer thread with device callbacks inside OnDeviceUploadProgress.
        /// </summary>
        private object _lock = new object();

        public DeviceUploadModel(Device device, DeviceUploadProgressEvent deviceUploadProgressEvent, UploadModel uploadModel, CountdownLatch countdownLatch = null)
        {
            this.Device = device;
            this.DeviceUploadProgressEvent = deviceUploadProgressEvent;
            // The stall monitor starts here, before Upload is called, with 5000 passed as both
            // timing arguments. UploadProgressTimeOffset stays 0 until Upload or a progress report
            // sets it, and the monitor waits until then.
            UploadMonitor = ScheduleExecutor.execute(UploadMonitorExecutor, null, 5 * 1000, 5 * 1000);
            this.UploadModel = uploadModel;
            this.CountdownLatch = countdownLatch;
        }

        /// <summary>
        /// Runs on the monitor timer. Once Upload has started and 60 or more seconds pass without a
        /// progress report, it ends the upload as DOWNLOADFAILED, not TIMEOUT.
        /// </summary>
        private void UploadMonitorExecutor(object state)
        {
            // With the last report at t=1000, a check at t=1059 does nothing and one at t=1060 or
            // later fails the upload; any progress report in between moves the base time forward.
            if (UploadProgressTimeOffset != 0 && Utils.LocalTimestampSecond() - UploadProgressTimeOffset >= 60)
            {
                //升级超时
                OnDeviceUploadProgress(null, (int)UploadState.DOWNLOADFAILED);
            }
        }

        /// <summary>
        /// Every branch except default follows the same order: release the device by clearing
        /// IsUploading and removing the offline handler, then, only on the first terminal state,
        /// mark completion, stop the timer, report and signal the latch. The device release runs on
        /// every terminal call; the report runs only once.
        /// </summary>
        private void OnDeviceUploadProgress(int? progress, int downloadState)
        {
            lock (_lock)
            {
                switch (downloadState)
                {
                    case (int)UploadState.DOWNLOADFAILED:

                        if (Device != null)
                        {
                            Device.IsUploading = false;
                            Device.OnDeviceOffline -= OnDeviceOffline;
                        }
                        if (!IsUploadComplete)
                        {
                            IsUploadComplete = true;
                            CancelMonitor();
                            DeviceUploadProgressEvent?.Invoke(null, (int)UploadState.DOWNLOADFAILED, UploadModel);
                            CountdownLatch?.Signal();
                        }

                        break;
                    case (int)UploadState.TIMEOUT:
                        if (Device != null)
                        {
                            Device.IsUploading = false;
                            Device.OnDeviceOffline -= OnDeviceOffline;
                        }
                        if (!IsUploadComplete)
                        {
                            IsUploadComplete = true;
                            CancelMonitor();
                            DeviceUploadProgressEvent?.Invoke(null, (int)UploadState.TIMEOUT, UploadModel);
                            CountdownLatch?.Signal();
                        }

                        break;

                    case (int)UploadState.SUCCEED:

                        if (Device != null)
                        {
                            Device.IsUploading = false;
                            Device.OnDeviceOffline -= OnDeviceOffline;
                        }
                        if (!IsUploadComplete)
                        {
                            IsUploadComplete = true;
                            CancelMonitor();
                            // Success reports 100 regardless of the last value received.
                            Porgress = 100;
                            DeviceUploadProgressEvent?.Invoke(Porgress, (int)UploadState.SUCCEED, UploadModel);
                            CountdownLatch?.Signal();
                        }
                        break;

                    case (int)UploadState.SYNCHRONIZAFAILED:

                        if (Device != null)
                        {
                            Device.IsUploading = false;
                            Device.OnDeviceOffline -= OnDeviceOffline;
                        }
                        if (!IsUploadComplete)
                        {
                            IsUploadComplete = true;
                            CancelMonitor();
                            // SYNCHRONIZAFAILED is also reported with progress 100.
                            Porgress = 100;
                            DeviceUploadProgressEvent?.Invoke(Porgress, (int)UploadState.SYNCHRONIZAFAILED, UploadModel);
                            CountdownLatch?.Signal();
                        }
                        break;
                    case (int)UploadState.SDCARDMISSING:

                        if (Device != null)
                        {
                            Device.IsUploading = false;
                            Device.OnDeviceOffline -= OnDeviceOffline;
                        }
                        if (!IsUploadComplete)
                        {
                            IsUploadComplete = true;
                            CancelMonitor();
                            DeviceUploadProgressEvent?.Invoke(null, (int)UploadState.SDCARDMISSING, UploadModel);
                            CountdownLatch?.Signal();
                        }

                        break;
                    case (int)UploadState.FILETOOLARG:

                        if (Device != null)
                        {
                            Device.IsUploading = false;
                            Device.OnDeviceOffline -= OnDeviceOffline;
                        }
                        if (!IsUploadComplete)
                        {
                            IsUploadComplete = true;
                            CancelMonitor();
                            DeviceUploadProgressEvent?.Invoke(null, (int)UploadState.FILETOOLARG, UploadModel);
                            CountdownLatch?.Signal();
                        }

                        break;
                    default:

                        // Any state code not listed above counts as progress: the value is stored,
                        // the stall clock restarts, and the callback receives UPLOADING rather
                        // than the incoming code.
                        Porgress = progress;
                        UploadProgressTimeOffset = Utils.LocalTimestampSecond();
                        DeviceUploadProgressEvent?.Invoke(Porgress, (int)UploadState.UPLOADING, UploadModel);
                        break;
                }
            }
        }

        /// <summary>
        /// Exceptions from cancelling are swallowed so a terminal state still reaches the callback
        /// and the latch.
        /// </summary>
        private void CancelMonitor()
        {
            try
            {
                ScheduleExecutor.cancel(UploadMonitor);
            }
            catch (Exception e) { }
        }

        public void Upload()
        {
            // A missing or offline device ends at once through the SDCARDMISSING branch, before
            // any handler is registered.
            if (Device == null || !Device.IsOnline)
            {
                OnDeviceUploadProgress(null, (int)UploadState.SDCARDMISSING);
                return;
            }

            //注册上线监控
            Device.OnDeviceOffline += OnDeviceOffline;
            //进度
            Device.AddUploadProgressHandler(OnDeviceUploadProgress);
            //开始升级逻辑
            Device.cmdHelper?.sendWgetDownload(UploadModel.ZipName, UploadModel.Url, UploadModel.Time, UploadModel.Size, UploadModel.VideoName);

            // Set after the command is sent, which arms the stall check; if cmdHelper is null no
            // command goes out, and with no progress the check reports DOWNLOADFAILED after 60
            // seconds.
            UploadProgressTimeOffset = Utils.LocalTimestampSecond();
        }

        /// <summary>
        /// A device that goes offline during the upload is reported through the FILETOOLARG branch.
        /// </summary>
        private void OnDeviceOffline()
        {
            OnDeviceUploadProgress(null, (int)UploadState.FILETOOLARG);
        }
    }
}
