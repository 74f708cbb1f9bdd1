/*
 * Base class for view models that notify through SetProperty. SetProperty writes a backing field
 * only when the value differs, then raises PropertyChanged with the caller's member name, which
 * CallerMemberName fills in.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Zalvetia.Gui.Domain;

public abstract class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Returns true only on a real change, so callers can run follow-up work just then;
    /// EqualityComparer&lt;T&gt;.Default uses IEquatable&lt;T&gt; when T provides it.
    /// </summary>
    protected virtual bool SetProperty<T>(ref T member, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(member, value))
            return false;
        member = value;
        OnPropertyChanged(propertyName);
        return true;
    }
    
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
