/*
 * Holds the upload page's bindable state: tile size and margins, the matrix and its devices, the
 * chosen file paths, upload state, progress and messages, and a log list. Setters store a value
 * only when it changes, then raise PropertyChanged. DeviceSize and UploadState also raise the
 * event for CornerRadius and UploadFail, which are computed from them and have no setters of their
 * own. UploadState is a plain int that is checked against the UploadInit, UploadSuccess and
 * UploadFailure fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Zalvetia.Gui.Domain
{
    class PageUploadViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        private const int MatrixNumber = 100;
        private double _matrixWidth;
        /// <summary>
        /// Starts at 0, so CornerRadius reads 0 until a size is set.
        /// </summary>
        private int _deviceSize = 0;

        public double MatrixWidth
        {
            get => _matrixWidth;
            set
            {
                // Doubles are compared exactly, so any tiny difference counts as a change.
                if (_matrixWidth == value)
                    return;
                _matrixWidth = value;
                OnPropertyChanged(nameof(MatrixWidth));
            }
        }

        public int DeviceSize
        {
            get => _deviceSize;
            set
            {
                if (_deviceSize == value)
                    return;
                _deviceSize = value;
                // Both events fire after the field update, so listeners read the new values.
                // CornerRadius uses integer division: 230 gives 115, and 131 gives 65.
                OnPropertyChanged(nameof(CornerRadius));
                OnPropertyChanged(nameof(DeviceSize));
            }
        }

        public int CornerRadius => DeviceSize / 2;

        /// <summary>
        /// These are plain fields, not notifying properties, so changing them raises no
        /// PropertyChanged.
        /// </summary>
        public int MaxSize = 230;
        public int MinSize = 130;
        /// <summary>
        /// State codes for UploadState: 0 initial, 1 success, 2 failure; UploadFail compares
        /// against UploadFailure.
        /// </summary>
        public int UploadInit = 0;
        public int UploadSuccess = 1;
        public int UploadFailure = 2;

        private Thickness _itemMargin;

        public Thickness ItemMargin
        {
            get => _itemMargin;
            set
            {
                // Thickness equality compares all four sides, so a change to any one edge
                // notifies.
                if (_itemMargin == value)
                    return;
                _itemMargin = value;
                OnPropertyChanged(nameof(ItemMargin));
            }
        }

        private Thickness _wrapPannelMargin;

        public Thickness WrapPannelMargin
        {
            get => _wrapPannelMargin;
            set
            {
                if (_wrapPannelMargin == value)
                    return;
                _wrapPannelMargin = value;
                OnPropertyChanged(nameof(WrapPannelMargin));
            }
        }

        /// <summary>
        /// Starts as an empty collection, so bindings see an empty list rather than null before one
        /// is assigned.
        /// </summary>
        private ObservableCollection<db.DeviceModel> _matrixDeviceList = new ObservableCollection<db.DeviceModel>();

        /// <summary>
        /// 获取矩阵设备
        /// </summary>
        public ObservableCollection<db.DeviceModel> MatrixDeviceList
        {
            get { return _matrixDeviceList; }
            set
            {
                if (Equals(_matrixDeviceList, value))
                    return;
                _matrixDeviceList = value;
                OnPropertyChanged(nameof(MatrixDeviceList));
            }
        }

        /// <summary>
        /// Starts null, like the other path and message strings below, until a value is assigned.
        /// </summary>
        private string _fileName;

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set
            {
                if (string.Equals(_fileName, value, StringComparison.Ordinal))
                    return;
                _fileName = value;
                OnPropertyChanged(nameof(FileName));
            }
        }

        private string _filePath;

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            get => _filePath;
            set
            {
                if (string.Equals(_filePath, value, StringComparison.Ordinal))
                    return;
                _filePath = value;
                OnPropertyChanged(nameof(FilePath));
            }
        }

        private string _thumbnailPath;

        /// <summary>
        /// 缩略图地址
        /// </summary>
        public string ThumbnailPath
        {
            get => _thumbnailPath;
            set
            {
                if (string.Equals(_thumbnailPath, value, StringComparison.Ordinal))
                    return;
                _thumbnailPath = value;
                OnPropertyChanged(nameof(ThumbnailPath));
            }
        }

        /// <summary>
        /// Starts true, so the page's operations are enabled until something turns them off.
        /// </summary>
        private bool _enabledOptional = true;

        /// <summary>
        /// 是否能进行操作
        /// </summary>
        public bool EnabledOptional
        {
            get => _enabledOptional;
            set
            {
                if (_enabledOptional == value)
                    return;
                _enabledOptional = value;
                OnPropertyChanged(nameof(EnabledOptional));
            }
        }

        private int _uploadState;

        /// <summary>
        /// 上传状态
        /// </summary>
        public int UploadState
        {
            get => _uploadState;
            set
            {
                if (_uploadState == value)
                    return;
                _uploadState = value;
                // UploadFail is computed from UploadState, so it has to be announced here. Setting
                // 2 makes it true, and setting 0 or 1 makes it false.
                OnPropertyChanged(nameof(UploadFail));
                OnPropertyChanged(nameof(UploadState));
            }
        }

        private bool _uploading;

        public bool Uploading
        {
            get => _uploading;
            set
            {
                if (_uploading == value)
                    return;
                _uploading = value;
                OnPropertyChanged(nameof(Uploading));
            }
        }

        private int _progress;

        /// <summary>
        /// 进度条
        /// </summary>
        public int Progress
        {
            get => _progress;
            set
            {
                if (_progress == value)
                    return;
                _progress = value;
                OnPropertyChanged(nameof(Progress));
            }
        }

        private string _progressMessage;

        /// <summary>
        /// 进度信息
        /// </summary>
        public string ProgressMessage
        {
            get => _progressMessage;
            set
            {
                if (string.Equals(_progressMessage, value, StringComparison.Ordinal))
                    return;
                _progressMessage = value;
                OnPropertyChanged(nameof(ProgressMessage));
            }
        }

        private bool _logClearable;

        /// <summary>
        /// 是否可以清理日志
        /// </summary>
        public bool LogClearable
        {
            get => _logClearable;
            set
            {
                if (_logClearable == value)
                    return;
                _logClearable = value;
                OnPropertyChanged(nameof(LogClearable));
            }
        }

        /// <summary>
        /// Reads the UploadFailure field at call time, so the comparison follows that field's
        /// current value.
        /// </summary>
        public bool UploadFail => UploadState == UploadFailure;
        private ObservableCollection<LogMsgModel> _logList = new ObservableCollection<LogMsgModel>();

        /// <summary>
        /// 日志列表
        /// </summary>
        public ObservableCollection<LogMsgModel> LogList
        {
            get { return _logList; }
            set
            {
                if (Equals(_logList, value))
                    return;
                _logList = value;
                OnPropertyChanged(nameof(LogList));
            }
        }

        /// <summary>
        /// Stays null until a matrix is assigned.
        /// </summary>
        private db.MatrixModel _matrix;

        /// <summary>
        /// 当前矩阵
        /// </summary>
        public db.MatrixModel Matrix
        {
            get => _matrix;
            set
            {
                if (Equals(_matrix, value))
                    return;
                _matrix = value;
                OnPropertyChanged(nameof(Matrix));
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
