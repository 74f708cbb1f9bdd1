using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Zalvetia.Core.connectivity;
using Zalvetia.Core.constants;
using Zalvetia.Core.entity;
using Zalvetia.Gui.db;

namespace Zalvetia.Gui.Domain;

/// <summary>
/// The device page: the listed devices, the selected one's playlist and settings, and which panel
/// shows. Fody raises PropertyChanged through ViewModelBase for every property.
/// </summary>
public class PageIndexViewModel : ViewModelBase
{
    public ObservableCollection<Device> Devices { get; } = new ObservableCollection<Device>();

    public ObservableCollection<PlayListModel> PlayLists { get; } = new ObservableCollection<PlayListModel>();

    public int Angle { get; set; }

    public int Light { get; set; }

    public int Vol { get; set; }

    public bool RunSwitch { get; set; }

    public bool IsPlayingState { get; set; }

    public int? ColorState { get; set; }

    public int? SpeedState { get; set; }

    public string ToggleButtonText { get; set; }

    // The settings panel shows first, with the button that turns to the angle panel.
    public Visibility SettingBtnVisibility { get; set; } = Visibility.Collapsed;

    public Visibility AngleBtnVisibility { get; set; } = Visibility.Visible;

    public Visibility SettingPanelVisibility { get; set; } = Visibility.Visible;

    public Visibility AnglePanelVisibility { get; set; } = Visibility.Collapsed;

    public Visibility AnglePicturvisibility { get; set; } = Visibility.Collapsed;

    public Visibility SingleDeviceInVisibility { get; set; }

    public Visibility SingleDeviceVisibility { get; set; } = Visibility.Collapsed;

    public int AnglePictureDownloadProgress { get; set; }

    public SolidColorBrush AnglePictureDownloadProgressColor { get; set; }

    public IList<MatrixModel> MatrixList { get; set; }

    public MatrixModel CurrentMatrix { get; set; }

    /// <summary>
    /// A slider closes this long (ms) after it was opened.
    /// </summary>
    public int SliderTimeOutTime { get; set; } = 5000;

    /// <summary>
    /// Updates the list in place, so a selected device still given stays selected.
    /// </summary>
    public void UpdateDevices(IList<Device> devices)
    {
        foreach (var gone in Devices.Except(devices).ToList())
        {
            Devices.Remove(gone);
        }
        foreach (var device in devices.Except(Devices).ToList())
        {
            Devices.Add(device);
        }
    }

    /// <summary>
    /// The rows in sort order, so a row's index is its sort value.
    /// </summary>
    public void SetPlayList(List<PlayListModel> list)
    {
        PlayLists.Clear();
        foreach (var item in list.OrderBy(item => item.sort))
        {
            PlayLists.Add(item);
        }
    }

    public void ClearPlayList()
    {
        PlayLists.Clear();
    }

    public void SetSetting(SettingModel setting)
    {
        if (setting == null)
        {
            return;
        }
        Angle = setting.angle;
        Light = setting.light;
        Vol = setting.vol;
        RunSwitch = setting.runing == DeviceConstants.DeviceRunning;
    }

    public void ClearData()
    {
        Angle = 0;
        Light = 0;
        Vol = 0;
        RunSwitch = false;
        IsPlayingState = false;
        ColorState = null;
        SpeedState = null;
    }
}
