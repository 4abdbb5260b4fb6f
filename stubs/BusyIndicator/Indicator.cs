// STAND-IN, not the busy-indicator control library: a plain WPF control with the members the
// program sets. It shows a circle in FillColor; IndicatorType only names the animation the real
// control would play.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BusyIndicator
{
    public enum IndicatorType
    {
        LineScale,
        Round,
        Ball_Clip_Rotate,
        CannotSOS3,
    }

    public class Indicator : ContentControl
    {
        public static readonly DependencyProperty FillColorProperty =
            DependencyProperty.Register(nameof(FillColor), typeof(Brush), typeof(Indicator), new PropertyMetadata(Brushes.SteelBlue));

        public Brush FillColor
        {
            get => (Brush)GetValue(FillColorProperty);
            set => SetValue(FillColorProperty, value);
        }

        public IndicatorType IndicatorType { get; set; }

        public Indicator()
        {
            var circle = new Ellipse { StrokeThickness = 4 };
            circle.SetBinding(Shape.StrokeProperty, new Binding(nameof(FillColor)) { Source = this });
            Content = circle;
        }
    }
}
