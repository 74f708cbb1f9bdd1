/*
 * Holds the bindable state of the box page: a list of sync group numbers, the serial port
 * selection, a log list, a box list and a flag that switches between showing configuration info
 * and configuration settings. Setters return early on an unchanged value; the collections can be
 * replaced through their setters or edited in place.
 */
using Cs.Common.windows;
using Zalvetia.Gui.Annotations;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Zalvetia.Gui.Domain
{
    /**
     * page box模式下的数据model
     */
    public class PageBoxViewModel: INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// A plain List, not observable: items added after a view binds raise no notification, only
        /// replacing the whole list does.
        /// </summary>
        private IList<int> _syncGroup = new List<int>();
        private bool _isConfigInfo = true;
        private ObservableCollection<LogMsgModel> _logList=new ObservableCollection<LogMsgModel>();
        private ObservableCollection<int> _boxList = new ObservableCollection<int>();

        /// <summary>
        /// Null until a caller assigns one.
        /// </summary>
        private SerialPortModel _serialPortModel;

       

        #endregion

        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Properties

        /// <summary>
        /// 显示的同步组
        /// </summary>
        public IList<int> SyncGroup
        {
            get => _syncGroup;
            set
            {
                if (Equals(_syncGroup, value)) return;
                _syncGroup = value;
                OnPropertyChanged();
            }
        }

        public SerialPortModel SerialPortModel
        {
            get => _serialPortModel;
            set
            {
                if (Equals(_serialPortModel, value)) return;
                _serialPortModel = value;
                OnPropertyChanged();
            }
        }

        public bool IsConfigInfo
        {
            get => _isConfigInfo;
            set
            {
                if (_isConfigInfo == value) return;
                _isConfigInfo = value;
                // Switching the flag announces both derived visibilities, which are always
                // opposite: true shows the info panel and collapses the settings panel.
                OnPropertyChanged(nameof(ConfigInfoVisible));OnPropertyChanged(nameof(ConfigSetVisible));OnPropertyChanged();
            }
        }

        public Visibility ConfigInfoVisible => IsConfigInfo ? Visibility.Visible : Visibility.Collapsed;
        public Visibility ConfigSetVisible => IsConfigInfo ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// ObservableCollection reports its own item changes; this setter only matters when the
        /// whole collection is swapped, and Equals here compares references.
        /// </summary>
        public ObservableCollection<LogMsgModel> LogList
        {
            get => _logList;
            set
            {
                if (Equals(_logList, value)) return;
                _logList = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<int> BoxList
        {
            get => _boxList;
            set
            {
                if (Equals(_boxList, value)) return;
                _boxList = value;
                OnPropertyChanged();
            }
        }
        #endregion
        public PageBoxViewModel()
        {
            //构建默认同步值
            int initValue = 30;
            // Fills the default sync groups with 11 values, 30 through 40, before any view can
            // bind.
            for (int i = 0; i < 11; i++)
            {
                SyncGroup.Add(initValue + i);
            }
        }

        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
