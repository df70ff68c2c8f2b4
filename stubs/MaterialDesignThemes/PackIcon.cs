// Stand-in for MaterialDesignThemes' PackIcon, which the package registry does not serve.
// It draws a plain glyph of its own for each kind the program uses, in its Foreground.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// Only four kinds exist in this stub, while the library's PackIconKind names a large set of
    /// icons, so XAML that names any other kind will not load here.
    /// </summary>
    public enum PackIconKind
    {
        InformationOutline,
        WindowMinimize,
        WindowMaximize,
        Close
    }

    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            "Kind", typeof(PackIconKind), typeof(PackIcon),
            new FrameworkPropertyMetadata(PackIconKind.InformationOutline, FrameworkPropertyMetadataOptions.AffectsRender));

        static PackIcon()
        {
            ForegroundProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(Brushes.Black,
                FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.Inherits));
            WidthProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
            HeightProperty.OverrideMetadata(typeof(PackIcon), new FrameworkPropertyMetadata(16.0));
        }

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double w = ActualWidth, h = ActualHeight;
            double stroke = System.Math.Max(1.0, System.Math.Min(w, h) / 10);
            var pen = new Pen(Foreground, stroke);
            switch (Kind)
            {
                case PackIconKind.InformationOutline:
                    var centre = new Point(w / 2, h / 2);
                    drawingContext.DrawEllipse(null, pen, centre, w / 2 - stroke, h / 2 - stroke);
                    drawingContext.DrawEllipse(Foreground, null, new Point(w / 2, h * 0.3), stroke, stroke);
                    drawingContext.DrawLine(pen, new Point(w / 2, h * 0.45), new Point(w / 2, h * 0.72));
                    break;
                case PackIconKind.WindowMinimize:
                    drawingContext.DrawLine(pen, new Point(w * 0.2, h * 0.7), new Point(w * 0.8, h * 0.7));
                    break;
                case PackIconKind.WindowMaximize:
                    drawingContext.DrawRectangle(null, pen, new Rect(w * 0.2, h * 0.2, w * 0.6, h * 0.6));
                    break;
                case PackIconKind.Close:
                    drawingContext.DrawLine(pen, new Point(w * 0.2, h * 0.2), new Point(w * 0.8, h * 0.8));
                    drawingContext.DrawLine(pen, new Point(w * 0.8, h * 0.2), new Point(w * 0.2, h * 0.8));
                    break;
            }
        }
    }
}
