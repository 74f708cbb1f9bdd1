/*
 * Holds the bindable state of a dialog that edits a name, with an old and a new name, an optional
 * From and To pair and an optional checkbox. Each setter returns early when the value is unchanged
 * and otherwise raises PropertyChanged, so bindings see one notification per real change.
 * CheckboxWrapVisibility is derived from IsEnableCheckedBox rather than stored.
 */
using Zalvetia.Gui.Annotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Zalvetia.Gui.Domain
{
    public class DialogEditSortNameViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Nullable so the range can be left empty; Equals on the boxed values treats two nulls as
        /// equal, so assigning null twice notifies once.
        /// </summary>
        private int? _from;
        private int? _to;
        private string _newName;
        private string _oldName;
        private bool _isCheckBoxChecked;
        private bool _isEnableCheckedBox;

        #endregion

        #region events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties
        public int? From
        {
            get => _from;
            set
            {
                if (Equals(_from, value)) return;
                _from = value;
                OnPropertyChanged();
            }
        }

        public int? To
        {
            get => _to;
            set
            {
                if (Equals(_to, value)) return;
                _to = value;
                OnPropertyChanged();
            }
        }

        public string NewName
        {
            get => _newName;
            set
            {
                if (string.Equals(_newName, value)) return;
                _newName = value;
                OnPropertyChanged();
            }
        }

        public string OldName
        {
            get => _oldName;
            set
            {
                if (string.Equals(_oldName, value)) return;
                _oldName = value;
                OnPropertyChanged();
            }
        }

        public bool IsCheckBoxChecked
        {
            get => _isCheckBoxChecked;
            set
            {
                if (_isCheckBoxChecked == value) return;
                _isCheckBoxChecked = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 启用崨选项
        /// </summary>
        public bool IsEnableCheckedBox
        {
            get => _isEnableCheckedBox;
            set
            {
                if (_isEnableCheckedBox == value) return;
                _isEnableCheckedBox = value;
                // The derived visibility has no backing field, so its change is announced here,
                // before the flag's own notification.
                OnPropertyChanged(nameof(CheckboxWrapVisibility)); OnPropertyChanged();
            }
        }

        public Visibility CheckboxWrapVisibility
        {
            get => IsEnableCheckedBox ? Visibility.Visible : Visibility.Collapsed;
            // Stores nothing: an assignment that differs from the computed value only raises a
            // notification, and the visibility still follows IsEnableCheckedBox.
            set
            {
                if (CheckboxWrapVisibility == value) return;
                OnPropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters pass no argument;
        /// nothing is raised when no handler is attached.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
