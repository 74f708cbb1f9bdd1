/*
 * Holds mutable style settings with defaults: margin 12, border 1.3, a MediumTurquoise brush,
 * opacity 0.7 and delay 1200.
 */
using System.Windows.Media;

namespace Zalvetia.Gui.Domain;

[AddINotifyPropertyChangedInterface]
public class BindStyleModel
{
    public double Margin { get; set; } = 12;
    public double Border { get; set; } = 1.3;
    public Brush CombineBrush { get; set; } = Brushes.MediumTurquoise;
    public double Opacity { get; set; } = 0.7;
    public int Delay { get; set; } = 1200;
}
