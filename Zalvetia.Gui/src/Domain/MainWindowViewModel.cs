/*
 * Holds the main window's bindable state: size, current page title, version text, the language
 * choices and several visibility flags. Each stored property's setter skips unchanged values and
 * otherwise raises PropertyChanged with its own name, while the minimum size is fixed and
 * read-only.
 */
using Zalvetia.Gui.Annotations;
using Zalvetia.Gui.helper;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Zalvetia.Gui.Domain
{
    /**
     * 程序主窗口数据model
     */
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// 当前窗口的宽
        /// </summary>
        public int WindowWidth { get { return _windowWidth; } set { if (_windowWidth == value) return; _windowWidth = value; OnPropertyChanged(); } }

        /// <summary>
        /// 当前窗口的高
        /// </summary>
        public int WindowHeight { get { return _windowHeight; } set { if (_windowHeight == value) return; _windowHeight = value; OnPropertyChanged(); } }

        public string CurrentPage { get { return _currentPage; } set { if (string.Equals(_currentPage, value)) return; _currentPage = value; OnPropertyChanged(); } }

        public string VersionName { get { return _versionName; } set { if (string.Equals(_versionName, value)) return; _versionName = value; OnPropertyChanged(); } }


        /// <summary>
        /// Built anew from the keys of LanguageHelper.languageDic on every read and never stored;
        /// since a fresh list never equals the assigned one by reference, any assignment only
        /// raises a notification, which makes bindings re-read the keys.
        /// </summary>
        public IList<string> LanguageList { get { return LanguageHelper.languageDic.Keys.ToList(); } set { if (Equals(LanguageList, value)) return; OnPropertyChanged(); } }

        //窗口最小width
        public int WindowMiniWidth { get; } = 780;

        //窗口最小height
        public int WindowMinHeight { get; } = 540;

        #endregion

        #region Fields
        /// <summary>
        /// Opening size is 1070 by 700, above the 780 by 540 minimum declared above.
        /// </summary>
        private int _windowWidth = 1070;
        private int _windowHeight = 700;
        /// <summary>
        /// Starts as an empty string rather than null, so a first assignment of null still counts
        /// as a change.
        /// </summary>
        private string _currentPage = "";
        private string _versionName;
        /// <summary>
        /// The update and navigation markers start Collapsed; _currentPageLabel has no initializer
        /// and so starts as Visibility.Visible, the enum's zero value.
        /// </summary>
        private Visibility _isCanUpdateVisible = Visibility.Collapsed;

        private Visibility _navigationTab = Visibility.Collapsed;
        private Visibility _currentPageLabel;
        #endregion

        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public Visibility IsCanUpdateVisible { get => _isCanUpdateVisible; set { if (_isCanUpdateVisible == value) return; _isCanUpdateVisible = value; OnPropertyChanged(); } }

        public Visibility NaVigationTab { get => _navigationTab; set { if (_navigationTab == value) return; _navigationTab = value; OnPropertyChanged(); } }

        public Visibility CurrentPageLabel { get => _currentPageLabel; set { if (_currentPageLabel == value) return; _currentPageLabel = value; OnPropertyChanged(); } }

        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
