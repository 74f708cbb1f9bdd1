/*
 * Extends the crop page state with fields for an online flow: visibility of a cutting panel and a
 * cut-result panel, a list of cut videos plus a matching list of their names, a slider value, a
 * clone file path, and a list of upload models. Each property setter returns early on an unchanged
 * value and otherwise raises PropertyChanged through the base class's OnPropertyChanged.
 * SetCuttedVideoList fills both video lists together. The two re-upload methods keep IsReUpload
 * equal to whether ReUploadList holds any item.
 */
using System.Linq;
using System.IO;
using System.Windows;
using Castle.Core.Internal;

namespace Zalvetia.Gui.Domain;


[AddINotifyPropertyChangedInterface]
internal class PageCropOnlineViewModel : PageCropViewModel
{

    private Visibility _videoCuttingVisibility;
    /// <summary>
    /// Starts Hidden, while _videoCuttingVisibility keeps the enum default, Visible, so at first
    /// the cutting panel shows and the result panel does not.
    /// </summary>
    private Visibility _videoCuttedVisibility = Visibility.Hidden;
    private IList<string> _cuttedVideoNameList;
    private IList<CuttedVideoModel> _cuttedVideoList;
    private bool _isReUpload;
    private string _cloneFilePath;
    /// <summary>
    /// A public field rather than a property, so changing it raises no notification; only
    /// AddReUploadModel and ClearReUploadList also update IsReUpload.
    /// </summary>
    public IList<UploadModel> ReUploadList = new List<UploadModel>();

    private int _sliderValue;


    public Visibility VideoCuttingVisibility
    {
        get => _videoCuttingVisibility;
        set
        {
            if (_videoCuttingVisibility == value) return;

            _videoCuttingVisibility = value;
            OnPropertyChanged(nameof(VideoCuttingVisibility));
        }
    }

    public Visibility VideoCuttedVisibility
    {
        get => _videoCuttedVisibility;
        set
        {
            if (_videoCuttedVisibility == value) return;

            _videoCuttedVisibility = value;
            OnPropertyChanged(nameof(VideoCuttedVisibility));
        }
    }

    public IList<string> CuttedVideoNameList
    {
        get => _cuttedVideoNameList;
        set
        {
            // Equals on lists compares references: a new list with the same items still notifies,
            // but items changed inside the current list do not.
            if (Equals(_cuttedVideoNameList, value)) return;

            _cuttedVideoNameList = value;
            OnPropertyChanged(nameof(CuttedVideoNameList));
        }
    }

    public IList<CuttedVideoModel> CuttedVideoList
    {
        get => _cuttedVideoList;
        set
        {
            if (Equals(_cuttedVideoList, value)) return;

            _cuttedVideoList = value;
            OnPropertyChanged(nameof(CuttedVideoList));
        }
    }

    public bool IsReUpload
    {
        get => _isReUpload;
        set
        {
            if (_isReUpload == value) return;

            _isReUpload = value;
            OnPropertyChanged(nameof(IsReUpload));
        }
    }



    public string CloneFilePath
    {
        get => _cloneFilePath;
        set
        {
            // Ordinal comparison, so a path that differs only in letter case counts as a change.
            if (string.Equals(_cloneFilePath, value, StringComparison.Ordinal)) return;

            _cloneFilePath = value;
            // CloneFileName is computed from this path and has no setter, so its change must be
            // announced here or bound views would keep the old name.
            OnPropertyChanged(nameof(CloneFileName));
            OnPropertyChanged(nameof(CloneFilePath));
        }
    }

    /// <summary>
    /// Path.GetFileName takes the text after the last directory separator, e.g. "C:\clips\a.mp4"
    /// gives "a.mp4"; a null path gives null.
    /// </summary>
    public string CloneFileName => Path.GetFileName(CloneFilePath);

    public int SliderValue
    {
        get => _sliderValue;
        set
        {
            if (_sliderValue == value) return;

            _sliderValue = value;
            OnPropertyChanged(nameof(SliderValue));
        }
    }

    public void SetCuttedVideoList(IList<CuttedVideoModel> list)
    {
        CuttedVideoList = list;
        // The names are copied into a new list, so later edits to the video list are not reflected
        // here until this method runs again; a null list makes Select throw after CuttedVideoList
        // was already set.
        CuttedVideoNameList = list.Select(video => video.VideoName).ToList();
    }

    public void AddReUploadModel(UploadModel uploadModel)
    {
        ReUploadList.Add(uploadModel);
        // After a successful Add the list is never empty, so this sets IsReUpload to true.
        IsReUpload = !ReUploadList.IsNullOrEmpty();
    }

    public void ClearReUploadList()
    {
        ReUploadList.Clear();
        // After Clear the list is empty, so this always sets IsReUpload to false.
        IsReUpload = !ReUploadList.IsNullOrEmpty();
    }
}
