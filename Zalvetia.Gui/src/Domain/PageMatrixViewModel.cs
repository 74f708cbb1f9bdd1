/*
 * Holds the state a matrix page binds to. That state covers the saved matrices and their names,
 * the selected matrix and device, the width and height choices, master positions, the devices in
 * the current matrix, and the sync-group and master visibility flags. Each setter stores a new
 * value only when it differs from the old one, then raises PropertyChanged with the property's
 * name, so bound views refresh once per real change. The Update methods build fresh
 * ObservableCollection copies from the caller's lists and assign them through the setters, so each
 * call replaces the whole collection and notifies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Zalvetia.Core.connectivity;
using Zalvetia.Gui.db;
using PropertyChanged;

namespace Zalvetia.Gui.Domain;

public class PageMatrixViewModel : System.ComponentModel.INotifyPropertyChanged
{
    private ObservableCollection<MatrixModel>? _matrixList;
    private ObservableCollection<string>? _matrixNameList;
    private MatrixModel? _currentMatrix;
    private IList<string>? _matrixDeviceType;
    private IList<int>? _matrixW;
    private IList<int>? _matrixH;
    private ObservableCollection<string>? _masterPositionList;
    /// <summary>
    /// Upper bound for the width and height choices the constructor builds; with 100 each list
    /// holds 1 through 100.
    /// </summary>
    private const int MatrixNumber = 100;
    private Device? _currentDevice;

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    public ObservableCollection<MatrixModel>? MatrixList
    {
        get
        {
            return _matrixList;
        }

        set
        {
            // For collection types Equals compares references, so assigning a new collection with
            // the same items still notifies, while reassigning the same instance does not.
            if (Equals(_matrixList, value))
            {
                return;
            }

            _matrixList = value;
            OnPropertyChanged(nameof(MatrixList));
        }
    }

    public ObservableCollection<string>? MatrixNameList
    {
        get
        {
            return _matrixNameList;
        }

        set
        {
            if (Equals(_matrixNameList, value))
            {
                return;
            }

            _matrixNameList = value;
            OnPropertyChanged(nameof(MatrixNameList));
        }
    }

    public MatrixModel? CurrentMatrix
    {
        get
        {
            return _currentMatrix;
        }

        set
        {
            if (Equals(_currentMatrix, value))
            {
                return;
            }

            _currentMatrix = value;
            OnPropertyChanged(nameof(CurrentMatrix));
        }
    }

    public IList<string>? MatrixDeviceType
    {
        get
        {
            return _matrixDeviceType;
        }

        set
        {
            if (Equals(_matrixDeviceType, value))
            {
                return;
            }

            _matrixDeviceType = value;
            OnPropertyChanged(nameof(MatrixDeviceType));
        }
    }

    public IList<int>? MatrixW
    {
        get
        {
            return _matrixW;
        }

        set
        {
            if (Equals(_matrixW, value))
            {
                return;
            }

            _matrixW = value;
            OnPropertyChanged(nameof(MatrixW));
        }
    }

    public IList<int>? MatrixH
    {
        get
        {
            return _matrixH;
        }

        set
        {
            if (Equals(_matrixH, value))
            {
                return;
            }

            _matrixH = value;
            OnPropertyChanged(nameof(MatrixH));
        }
    }

    public ObservableCollection<string>? MasterPositionList
    {
        get
        {
            return _masterPositionList;
        }
        set
        {
            if (Equals(_masterPositionList, value))
            {
                return;
            }

            _masterPositionList = value;
            OnPropertyChanged(nameof(MasterPositionList));
        }
    }

    public Device? CurrentDevice
    {
        get
        {
            return _currentDevice;
        }

        set
        {
            if (Equals(_currentDevice, value))
            {
                return;
            }

            _currentDevice = value;
            OnPropertyChanged(nameof(CurrentDevice));
        }
    }

    /// <summary>
    /// Starts at -1, the index WPF selectors use for no selection.
    /// </summary>
    private int _currentDeviceIndex = -1;

    /// <summary>
    /// 当前设备索引
    /// </summary>
    public int CurrentDeviceIndex
    {
        get => _currentDeviceIndex;
        set
        {
            if (_currentDeviceIndex == value)
                return;
            _currentDeviceIndex = value;
            OnPropertyChanged(nameof(CurrentDeviceIndex));
        }
    }

    /// <summary>
    /// Starts Hidden, which keeps the element's layout space while not drawing it, unlike the
    /// Collapsed default of the sync and master flags.
    /// </summary>
    private Visibility _currentDeviceVisiable = Visibility.Hidden;

    /// <summary>
    /// 当前设备是否显示（用于选中动画）
    /// </summary>
    public Visibility CurrentDeviceVisiable
    {
        get => _currentDeviceVisiable;
        set
        {
            if (_currentDeviceVisiable == value)
                return;
            _currentDeviceVisiable = value;
            OnPropertyChanged(nameof(CurrentDeviceVisiable));
        }
    }

    /// <summary>
    /// 尺寸值
    /// </summary>
    public int DeviceSize => 130;

    /// <summary>
    /// Starts at 0; only the setter changes it, and nothing here derives it from MatrixDeviceList.
    /// </summary>
    private int _deviceCount = 0;

    /// <summary>
    /// 矩阵中的设备数
    /// </summary>
    public int DeviceCount
    {
        get => _deviceCount;
        set
        {
            if (_deviceCount == value)
                return;
            _deviceCount = value;
            OnPropertyChanged(nameof(DeviceCount));
        }
    }

    /// <summary>
    /// Starts as an empty collection, so bindings see an empty list rather than null before
    /// UpdateMatrixDeviceList runs.
    /// </summary>
    private ObservableCollection<DeviceModel> _matrixDeviceList = new ObservableCollection<DeviceModel>();

    /// <summary>
    /// 获取矩阵设备列表
    /// </summary>
    public ObservableCollection<DeviceModel> MatrixDeviceList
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
    /// 按钮圆角
    /// </summary>
    public int CornerRadius => DeviceSize / 2;

    private int _matrixWidth;

    /// <summary>
    /// 当前矩阵的宽度
    /// </summary>
    public int MatrixWidth
    {
        get => _matrixWidth;
        set
        {
            if (_matrixWidth == value)
                return;
            _matrixWidth = value;
            OnPropertyChanged(nameof(MatrixWidth));
        }
    }

    /// <summary>
    /// 用于优化矩阵展示
    /// </summary>
    public int MaxMatrixSize => 1000;

    private Visibility _isSyncModeVisiable = Visibility.Collapsed;

    /// <summary>
    /// 是否显示等待同步组
    /// </summary>
    public Visibility IsSyncModeVisiable
    {
        get => _isSyncModeVisiable;
        set
        {
            if (_isSyncModeVisiable == value)
                return;
            _isSyncModeVisiable = value;
            OnPropertyChanged(nameof(IsSyncModeVisiable));
        }
    }

    private Visibility _isMasterVisible = Visibility.Collapsed;

    /// <summary>
    /// 是否显示被设置为主通道
    /// </summary>
    public Visibility IsMasterVisible
    {
        get => _isMasterVisible;
        set
        {
            if (_isMasterVisible == value)
                return;
            _isMasterVisible = value;
            OnPropertyChanged(nameof(IsMasterVisible));
        }
    }
    
    /// <summary>
    /// Starts null; the ordinal check treats null and an empty string as different, so setting ""
    /// for the first time still notifies.
    /// </summary>
    private string _matrixTip;
    /// <summary>
    /// 矩阵制作提示
    /// </summary>
    public string MatrixTip
    {
        get => _matrixTip;
        set
        {
            // Ordinal comparison is exact and case-sensitive, so "Tip" and "tip" count as a
            // change.
            if (string.Equals(_matrixTip, value, StringComparison.Ordinal))
                return;
            _matrixTip = value;
            OnPropertyChanged(nameof(MatrixTip));
        }
    }
    
    /// <summary>
    /// Default sync group choices 1 through 5. Replacing the list notifies, but adding to it in
    /// place does not, because List&lt;int&gt; raises no change events.
    /// </summary>
    private List<int> _syncGroupList = new(){1,2,3,4,5};
    public List<int> SyncGroupList
    {
        get => _syncGroupList;
        set
        {
            if (Equals(_syncGroupList, value))
                return;
            _syncGroupList = value;
            OnPropertyChanged(nameof(SyncGroupList));
        }
    }

    /// <summary>
    /// Assigns each list through its setter first and then fills that same instance. The 100 Add
    /// calls therefore raise no further notifications, because a plain List&lt;int&gt; has no
    /// change events.
    /// </summary>
    public PageMatrixViewModel()
    {
        MatrixW = new List<int>();
        MatrixH = new List<int>();

        for (var i = 1; i <= MatrixNumber; i++)
        {
            MatrixW.Add(i);
            MatrixH.Add(i);
        }
    }

    /// <summary>
    /// Copies the caller's list, so later changes to positionList do not show in
    /// MasterPositionList.
    /// </summary>
    public void UpdatePositionList(IList<string> positionList)
    {
        MasterPositionList = new ObservableCollection<string>(positionList);
    }

    /// <summary>
    /// Derives the names from MatrixList in the same order, so an index means the same matrix in
    /// both lists. For example, matrices A and B give names ["A", "B"], and index 1 picks B in
    /// each.
    /// </summary>
    public void UpdateMatrixList(List<MatrixModel> matrixList)
    {
        MatrixList = new ObservableCollection<MatrixModel>(matrixList);
        MatrixNameList = new ObservableCollection<string>(MatrixList.Select(matrix => matrix.MatrixName).ToList());
    }

    /// <summary>
    /// The parameter shares the property's name, so "this." is what makes the assignment go through
    /// the property setter and raise its notification.
    /// </summary>
    public void UpdateMatrixDeviceList(IList<DeviceModel> MatrixDeviceList)
    {
        this.MatrixDeviceList = new ObservableCollection<DeviceModel>(MatrixDeviceList);
    }

    /// <summary>
    /// The master marker shows only in sync mode. (true, false) gives sync Visible and master
    /// Collapsed, (true, true) gives both Visible, and (false, true) gives both Collapsed.
    /// </summary>
    public void UpdateVisible(bool IsSyncMode, bool IsMaster)
    {
        IsSyncModeVisiable = IsSyncMode ? Visibility.Visible : Visibility.Collapsed;
        IsMasterVisible = IsSyncMode && IsMaster ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Every setter passes its name via nameof, so renaming a property keeps the event name in
    /// step.
    /// </summary>
    protected void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}
