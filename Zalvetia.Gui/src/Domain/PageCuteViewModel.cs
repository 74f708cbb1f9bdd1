/*
 * Holds the bindable state of a WPF video-cutting page. This state covers panel visibility flags,
 * choice lists for matrix width, height and layer overlap, device tile sizing, crop and thumbnail
 * paths, upload progress and a log. The constructor fills the fixed choice lists, and
 * SetCuttedVideoList keeps the video list and its name list in step.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Zalvetia.Core.connectivity;
using Zalvetia.Gui.db;
using PropertyChanged;

namespace Zalvetia.Gui.Domain
{
    /// <summary>
    /// The PropertyChanged weaver adds change notification to the auto-properties, so assigning one
    /// refreshes its bindings.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    internal class PageCuteViewModel
    {
        public Visibility VideoCuttingVisibility { get; set; }
        public Visibility VideoCuttedVisibility { get; set; } = Visibility.Collapsed;
        public Visibility VideoOnlineCutVisibility { get; set; }
        public Visibility VideoOfflineCutVisibility { get; set; } = Visibility.Collapsed;
        public Visibility VideoCuttingOptionCutVisibility { get; set; } = Visibility.Collapsed;
        public IList<string> DeviceType { get; set; }
        public IList<int> MatrixW { get; set; }
        public IList<int> MatrixH { get; set; }
        public IList<int> LayerOver { get; set; }
        public IList<string> CuttedVideoNameList { get; set; }
        public IList<CuttedVideoModel> CuttedVideoList { get; set; }

        public int MaxMatrixSize { get; } = 1000;
        /// <summary>
        /// Upper bound of both size lists, which hold 1 through 100.
        /// </summary>
        private const int MatrixNumber = 100;

        public double MatrixWidth { get; set; }
        public int DeviceSize { get; set; }

        /// <summary>
        /// MaxSize and MinSize are plain fields, not properties, so assigning them raises no change
        /// notification.
        /// </summary>
        public int MaxSize = 230;
        public int MinSize = 130;
        /// <summary>
        /// Integer division: a DeviceSize of 131 gives a radius of 65, which rounds each tile into
        /// a circle.
        /// </summary>
        public int CornerRadius => DeviceSize / 2;
        public Thickness ItemMargin { get; set; }
        public Thickness WrapPannelMargin { get; set; }

        public ObservableCollection<DeviceModel> MatrixDeviceList { get; set; } = new ObservableCollection<DeviceModel>();

        public string CropFileName { get; set; }
        public string CropFilePath { get; set; }
        public string ThumbnailPath { get; set; }

        public bool EnabledOptional { get; set; } = true;
        public bool Enabled { get; set; } = true;

        public bool Uploading { get; set; } = false;

        public int Progress { get; set; } = 0;
        public string ProgressMessage { get; set; }

        public ObservableCollection<LogMsgModel> LogList { get; set; } = new ObservableCollection<LogMsgModel>();

        public MatrixModel Matrix { get; set; }

        public Device CurrentUploadingDevice { get; set; }

        public string CurrentUploadingPositon { get; set; }

        public bool LogClearable { get; set; } = false;

        public bool UploadFail { get; set; } = false;

        public PageCuteViewModel()
        {
            MatrixW = new List<int>();
            MatrixH = new List<int>();

            for (int i = 1; i <= MatrixNumber; i++)
            {
                MatrixW.Add(i);
                MatrixH.Add(i);
            }

            // Fixed overlap choices; unlike the matrix lists, these are not generated.
            LayerOver = new List<int> { 5, 10, 15, 20 };
        }

        public void SetCuttedVideoList(IList<CuttedVideoModel> list)
        {
            CuttedVideoList = list;
            // Names follow the order of the list, so index i in both lists refers to the same
            // video. A null list throws here after CuttedVideoList was already assigned.
            CuttedVideoNameList = list.Select(video => video.VideoName).ToList();
        }
    }
}
