/*
 * Holds the bindable state of a message dialog: the message, a text field, and an optional
 * checkbox with its own caption. Editable switches the dialog between an editable text box and a
 * read-only text block, and IsEnableCheckedBox shows or collapses the checkbox area. The three
 * visibility properties are computed from these flags, so the flag setters announce them alongside
 * their own change.
 */
using Zalvetia.Gui.Annotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Zalvetia.Gui.Domain
{
    public class DialogMessageViewModel : INotifyPropertyChanged
    {
        #region Fields
        private string _msg;
        private string _textBoxText;
        private bool _isCheckBoxChecked;
        private bool _isEnableCheckedBox;
        private string _checkBoxMsg;
        private bool _editable;

        #endregion
    
        #region Properties
        public string Msg
        {
            get => _msg;
            set
            {
                // string.Equals treats two nulls as equal and compares ordinally, so a change only
                // in letter case still notifies.
                if (string.Equals(_msg, value)) return;
                _msg = value;
                OnPropertyChanged();
            }
        }

        public string TextBoxText
        {
            get => _textBoxText;
            set
            {
                if (string.Equals(_textBoxText, value)) return;
                _textBoxText = value;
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
                // CheckboxWrapVisibility has no field of its own, so its change is announced from
                // here.
                OnPropertyChanged(nameof(CheckboxWrapVisibility));OnPropertyChanged();
            }
        }

        public string CheckBoxMsg
        {
            get => _checkBoxMsg;
            set
            {
                if (string.Equals(_checkBoxMsg, value)) return;
                _checkBoxMsg = value;
                OnPropertyChanged();
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public bool Editable
        {
            get => _editable;
            set
            {
                if (_editable == value) return;
                _editable = value;
                // Both visibilities flip together: Editable true gives TextBox Visible and
                // TextBlock Collapsed, false gives the reverse, so exactly one of the two is
                // shown.
                OnPropertyChanged(nameof(TextBoxVisibility));OnPropertyChanged(nameof(TextBlockVisibility));OnPropertyChanged();
            }
        }
        #endregion

        public Visibility TextBoxVisibility
        {
            get => Editable ? Visibility.Visible : Visibility.Collapsed;
            // The setter keeps no value; assigning anything other than the computed visibility
            // raises a notification but changes nothing, and the same holds for the two setters
            // below.
            set
            {
                if (TextBoxVisibility == value) return;
                OnPropertyChanged();
            }
        }

        public Visibility TextBlockVisibility
        {
            get => Editable ? Visibility.Collapsed : Visibility.Visible;
            set
            {
                if (TextBlockVisibility == value) return;
                OnPropertyChanged();
            }
        }

        public Visibility CheckboxWrapVisibility
        {
            get => IsEnableCheckedBox ? Visibility.Visible : Visibility.Collapsed;
            set
            {
                if (CheckboxWrapVisibility == value) return;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Raised with the caller's property name through CallerMemberName; with no subscriber
        /// nothing happens.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
