// Stand-in for the MaterialDesignThemes package, which no registry here serves: only the members
// the program uses. DialogHost shows one dialog at a time over its children and completes Show with
// the parameter of CloseDialogCommand; PackIcon is a blank placeholder that keeps its Kind.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public delegate void DialogOpenedEventHandler(object sender, DialogOpenedEventArgs eventArgs);

    public delegate void DialogClosingEventHandler(object sender, DialogClosingEventArgs eventArgs);

    public class DialogOpenedEventArgs : RoutedEventArgs
    {
    }

    public class DialogClosingEventArgs : RoutedEventArgs
    {
        public object? Parameter { get; }

        public DialogClosingEventArgs(object? parameter)
        {
            Parameter = parameter;
        }
    }

    public class DialogHost : Grid
    {
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand();

        private static readonly List<DialogHost> loaded = new List<DialogHost>();

        private Border? overlay;
        private TaskCompletionSource<object?>? result;
        private DialogClosingEventHandler? closing;

        public DialogHost()
        {
            Loaded += (s, e) => loaded.Add(this);
            Unloaded += (s, e) => loaded.Remove(this);
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) => Close(e.Parameter)));
        }

        public static Task<object?> Show(object content)
        {
            return Show(content, null, null, null);
        }

        public static Task<object?> Show(object content, DialogOpenedEventHandler? openedEventHandler, DialogClosingEventHandler? closingEventHandler)
        {
            return Show(content, null, openedEventHandler, closingEventHandler);
        }

        public static Task<object?> Show(object content, object? dialogIdentifier, DialogOpenedEventHandler? openedEventHandler,
            DialogClosingEventHandler? closingEventHandler)
        {
            // The dialogIdentifier argument is ignored here and the first loaded host is always
            // taken, whereas MaterialDesignThemes picks the DialogHost whose Identifier matches
            // and throws when several hosts could serve a null identifier.
            var host = loaded.FirstOrDefault() ?? throw new InvalidOperationException("No loaded DialogHost.");
            if (host.result != null)
            {
                throw new InvalidOperationException("DialogHost is already open.");
            }
            host.result = new TaskCompletionSource<object?>();
            host.closing = closingEventHandler;
            host.overlay = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)),
                Child = new Border
                {
                    Background = Brushes.White,
                    Padding = new Thickness(16),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Child = new ContentPresenter { Content = content }
                }
            };
            SetRowSpan(host.overlay, Math.Max(1, host.RowDefinitions.Count));
            SetColumnSpan(host.overlay, Math.Max(1, host.ColumnDefinitions.Count));
            host.Children.Add(host.overlay);
            openedEventHandler?.Invoke(host, new DialogOpenedEventArgs());
            return host.result.Task;
        }

        private void Close(object? parameter)
        {
            if (result == null)
            {
                return;
            }
            // The closing handler can only observe the close in this stub; MaterialDesignThemes
            // lets a closing handler cancel it through its event arguments.
            closing?.Invoke(this, new DialogClosingEventArgs(parameter));
            Children.Remove(overlay);
            var done = result;
            (result, overlay, closing) = (null, null, null);
            done.SetResult(parameter);
        }
    }

    public enum PackIconKind
    {
        ArrowDown, ArrowLeft, ArrowRight, ArrowUp, Autorenew, Brightness6, Cancel, Close, ContentCut, Delete, Eye, EyeOff, FolderOpen,
        ImageArea, ImageFilterCenterFocus, Lightbulb, LinkVariant, Minus, Palette, PaletteOutline, Pause, Pencil, Play, Plus,
        Power, Refresh, Repeat, RotateRight, SkipNext, SkipPrevious, SortNumericAscending, Speedometer, SpeedometerSlow, Sync,
        Tune, Upload, ViewGrid, VolumeHigh
    }

    /// <summary>
    /// Draws nothing in this stub, while MaterialDesignThemes renders the path geometry for Kind.
    /// </summary>
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(PackIconKind), typeof(PackIcon));

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }
}
