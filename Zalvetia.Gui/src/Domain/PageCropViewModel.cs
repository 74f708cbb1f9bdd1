/*
 * Holds the bindable state of a crop page: matrix width and height choices from 1 to 100, layer
 * options, device tile size and margins, the device list shown in the matrix, crop file and
 * thumbnail paths, enable flags, upload progress, a log list and the current matrix. Every
 * property setter returns early when the new value equals the old one and otherwise raises
 * PropertyChanged, so bound views refresh only on real changes. The constructor fills the choice
 * lists before any view reads them. CornerRadius is derived from DeviceSize and is announced by
 * its setter.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Zalvetia.Gui.db;

namespace Zalvetia.Gui.Domain;

[AddINotifyPropertyChangedInterface]
internal class PageCropViewModel : INotifyPropertyChanged
{
    private IList<string> _deviceType;
    private IList<int> _matrixW;
    private IList<int> _matrixH;

    /// <summary>
    /// Upper bound for the width and height choice lists; protected so derived view models can use
    /// it.
    /// </summary>
    protected const int MatrixNumber = 100;

    private double _matrixWidth;

    public int MaxMatrixSize { get; } = 1000;
    /// <summary>
    /// MaxSize and MinSize are public mutable fields, not properties, so changing them raises no
    /// PropertyChanged and bound views do not refresh.
    /// </summary>
    public int MaxSize = 230;
    public int MinSize = 130;
    private int _deviceSize;

    private Thickness _itemMargin;
    private Thickness _wrapPannelMargin;
    /// <summary>
    /// The device and log collections start empty rather than null, so a binding made before any
    /// assignment still has a collection to watch.
    /// </summary>
    private ObservableCollection<DeviceModel> _matrixDeviceList = new();
    private IList<int> _layerOver;
     private string _cropFileName;
    private string _cropFilePath;

    private string _thumbnailPath;

    /// <summary>
    /// Both enable flags start true and _uploading starts false.
    /// </summary>
    private bool _enabledOptional = true;
    private bool _enabled = true;
    private bool _uploading;
    private int _progress;
    private string _progressMessage;
    private ObservableCollection<LogMsgModel> _logList = new();
    private MatrixModel _matrix;
    private bool _logClearable;

    public event PropertyChangedEventHandler PropertyChanged;

    public PageCropViewModel()
    {
        MatrixW = new List<int>();
        MatrixH = new List<int>();
        // Fills both lists with 1, 2, ..., 100; they are separate lists, so changing one leaves
        // the other alone.
        for (var i = 1; i <= MatrixNumber; i++)
        {
            MatrixW.Add(i);
            MatrixH.Add(i);
        }

        // Fixed set of five layer options.
        LayerOver = new List<int> { 5, 10, 15, 20, 80 };
    }

    public IList<string> DeviceType
    {
        get => _deviceType;
        set
        {
            // Reference comparison: assigning a new list with equal items still notifies.
            if (Equals(_deviceType, value)) return;

            _deviceType = value;
            OnPropertyChanged(nameof(DeviceType));
        }
    }

    public IList<int> MatrixW
    {
        get => _matrixW;
        set
        {
            if (Equals(_matrixW, value)) return;

            _matrixW = value;
            OnPropertyChanged(nameof(MatrixW));
        }
    }

    public IList<int> MatrixH
    {
        get => _matrixH;
        set
        {
            if (Equals(_matrixH, value)) return;

            _matrixH = value;
            OnPropertyChanged(nameof(MatrixH));
        }
    }

    public IList<int> LayerOver
    {
        get => _layerOver;
        set
        {
            if (Equals(_layerOver, value)) return;

            _layerOver = value;
            OnPropertyChanged(nameof(LayerOver));
        }
    }

    public double MatrixWidth
    {
        get => _matrixWidth;
        set
        {
            // Exact double comparison, so any tiny difference counts as a change.
            if (_matrixWidth == value) return;

            _matrixWidth = value;
            OnPropertyChanged(nameof(MatrixWidth));
        }
    }

    public int DeviceSize
    {
        get => _deviceSize;
        set
        {
            if (_deviceSize == value) return;

            _deviceSize = value;
            // CornerRadius has no setter and depends on DeviceSize, so it must be announced here
            // for views to redraw it.
            OnPropertyChanged(nameof(CornerRadius));
            OnPropertyChanged(nameof(DeviceSize));
        }
    }

    /// <summary>
    /// Integer division rounds down: a DeviceSize of 131 gives 65, 130 gives 65, 230 gives 115.
    /// </summary>
    public int CornerRadius => DeviceSize / 2;


    public Thickness ItemMargin
    {
        get => _itemMargin;
        set
        {
            // Thickness equality compares all four sides, so changing any single side notifies.
            if (_itemMargin == value) return;

            _itemMargin = value;
            OnPropertyChanged(nameof(ItemMargin));
        }
    }

    public Thickness WrapPannelMargin
    {
        get => _wrapPannelMargin;
        set
        {
            if (_wrapPannelMargin == value) return;

            _wrapPannelMargin = value;
            OnPropertyChanged(nameof(WrapPannelMargin));
        }
    }

    public ObservableCollection<DeviceModel> MatrixDeviceList
    {
        get => _matrixDeviceList;
        set
        {
            if (Equals(_matrixDeviceList, value)) return;

            _matrixDeviceList = value;
            OnPropertyChanged(nameof(MatrixDeviceList));
        }
    }

    public string CropFileName
    {
        get => _cropFileName;
        set
        {
            if (string.Equals(_cropFileName, value, StringComparison.Ordinal)) return;

            _cropFileName = value;
            OnPropertyChanged(nameof(CropFileName));
        }
    }

    public string CropFilePath
    {
        get => _cropFilePath;
        set
        {
            if (string.Equals(_cropFilePath, value, StringComparison.Ordinal)) return;

            _cropFilePath = value;
            OnPropertyChanged(nameof(CropFilePath));
        }
    }

    public string ThumbnailPath
    {
        get => _thumbnailPath;
        set
        {
            if (string.Equals(_thumbnailPath, value, StringComparison.Ordinal)) return;

            _thumbnailPath = value;
            OnPropertyChanged(nameof(ThumbnailPath));
        }
    }

    public bool EnabledOptional
    {
        get => _enabledOptional;
        set
        {
            if (_enabledOptional == value) return;

            _enabledOptional = value;
            OnPropertyChanged(nameof(EnabledOptional));
        }
    }

    public bool Enabled
    {
        get => _enabled;
        set
        {
            if (_enabled == value) return;

            _enabled = value;
            OnPropertyChanged(nameof(Enabled));
        }
    }

    public bool Uploading
    {
        get => _uploading;
        set
        {
            if (_uploading == value) return;

            _uploading = value;
            OnPropertyChanged(nameof(Uploading));
        }
    }

    public int Progress
    {
        get => _progress;
        set
        {
            // Any int is stored as given; nothing here limits it to a percent range.
            if (_progress == value) return;

            _progress = value;
            OnPropertyChanged(nameof(Progress));
        }
    }

    public string ProgressMessage
    {
        get => _progressMessage;
        set
        {
            if (string.Equals(_progressMessage, value, StringComparison.Ordinal)) return;

            _progressMessage = value;
            OnPropertyChanged(nameof(ProgressMessage));
        }
    }

    public ObservableCollection<LogMsgModel> LogList
    {
        get => _logList;
        set
        {
            // Only replacing the collection raises this; adding or removing items in the same
            // collection is reported through its own CollectionChanged.
            if (Equals(_logList, value)) return;

            _logList = value;
            OnPropertyChanged(nameof(LogList));
        }
    }

    public MatrixModel Matrix
    {
        get => _matrix;
        set
        {
            // Uses MatrixModel's Equals, which is reference equality unless that type overrides
            // it.
            if (Equals(_matrix, value)) return;

            _matrix = value;
            OnPropertyChanged(nameof(Matrix));
        }
    }

    public bool LogClearable
    {
        get => _logClearable;
        set
        {
            if (_logClearable == value) return;

            _logClearable = value;
            OnPropertyChanged(nameof(LogClearable));
        }
    }

    /// <summary>
    /// Setters pass nameof explicitly, which also lets one setter announce another property;
    /// without an argument, CallerMemberName supplies the calling member's name.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        // With no subscribers the handler is null and no event is raised, as happens for
        // assignments made inside the constructor.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
