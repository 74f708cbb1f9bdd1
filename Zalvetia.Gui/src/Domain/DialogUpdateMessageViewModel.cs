/*
 * Holds the bindable message, download percentage and progress-bar visibility for an update
 * dialog, raising PropertyChanged only when a value actually changes.
 */
using Zalvetia.Gui.Annotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Zalvetia.Gui.Domain
{
    public class DialogUpdateMessageViewModel : INotifyPropertyChanged
    {
        #region Fields
        private string _msg;
        private int _progress;
        /// <summary>
        /// Starts Collapsed, so the progress area stays hidden until a caller sets it Visible.
        /// </summary>
        private Visibility _downloadProgressVisible = Visibility.Collapsed;
        #endregion

        #region events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Properties

        public string Msg
        {
            get => _msg;
            set
            {
                if (string.Equals(_msg, value)) return;
                _msg = value;
                OnPropertyChanged();
            }
        }
        public int DownloadProgress
        {
            get => _progress;
            set
            {
                // No range is enforced; any int, including negatives or values above 100, is
                // stored and announced.
                if (_progress == value) return;
                _progress = value;
                OnPropertyChanged();
            }
        }

        public Visibility DownloadProgressVisible
        {
            get => _downloadProgressVisible;
            set
            {
                if (_downloadProgressVisible == value) return;
                _downloadProgressVisible = value;
                OnPropertyChanged();
            }
        }
        #endregion

        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the property name for each setter.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
