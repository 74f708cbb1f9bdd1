/*
 * Extends the crop page view model with offline lists of video files, audio files and
 * audio-extraction log lines, plus a slider value and the visibility of the video crop options.
 * Each setter returns early when the value is unchanged and otherwise notifies.
 */
using Zalvetia.Gui.Annotations;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace Zalvetia.Gui.Domain
{
    class PageCropOfflineViewModel : PageCropViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// No initializer, so the crop options start as Visibility.Visible, the enum's zero value.
        /// </summary>
        private Visibility _videoCropOptioVisibility;
        /// <summary>
        /// Collections start empty rather than null so bindings have a list at once; replacing one
        /// goes through a reference comparison.
        /// </summary>
        private ObservableCollection<MediaModel> _videoList = new ObservableCollection<MediaModel>();
        private ObservableCollection<MediaModel> _audioList = new ObservableCollection<MediaModel>();
        private ObservableCollection<LogMsgModel> _extracAudioLogList = new ObservableCollection<LogMsgModel>();
        private int _sliderValue;

        public Visibility VideoCropOptioVisibility
        {
            get => _videoCropOptioVisibility;
            set { if (_videoCropOptioVisibility == value) return; _videoCropOptioVisibility = value; OnPropertyChanged(); }
        }

        public ObservableCollection<MediaModel> VideoList
        {
            get => _videoList;
            set { if (Equals(_videoList, value)) return; _videoList = value; OnPropertyChanged(); }
        }

        public ObservableCollection<MediaModel> AudioList
        {
            get => _audioList;
            set { if (Equals(_audioList, value)) return; _audioList = value; OnPropertyChanged(); }
        }

        public ObservableCollection<LogMsgModel> ExtracAudioLogList
        {
            get => _extracAudioLogList;
            set { if (Equals(_extracAudioLogList, value)) return; _extracAudioLogList = value; OnPropertyChanged(); }
        }

        public int SliderValue
        {
            get => _sliderValue;
            set
            {
                // No range is checked here; any int is stored and announced.
                if (_sliderValue == value) return;
                _sliderValue = value;
                OnPropertyChanged();
            }
        }
    }
}
