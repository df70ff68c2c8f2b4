/*
 * Turns a width, a height and a CornerRadius from a multi-binding into a frozen rounded-rectangle
 * clip geometry the size of the element. Conversion only works one way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace RaltaNix.ViewModels.Converter
{
    /// <summary>
    /// Creates a rounded rectangle clip geometry from a width, a height and a corner radius.
    /// </summary>
    public class BorderClipConverter : IMultiValueConverter
    {
        public object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
        {
            if( values.Length == 3 && values[0] is double && values[1] is double && values[2] is CornerRadius )
            {
                double width = ( double )values[0], height = ( double )values[1];
                if( width < double.Epsilon || height < double.Epsilon ) //Protect from errors in geometry creation
                    return Geometry.Empty;
                CornerRadius tlbr = ( CornerRadius )values[2];
                // Both the X and Y radius take the TopLeft value, so all four corners get the same
                // rounding; e.g. 100×40 with TopLeft 8 gives a 100×40 rectangle with 8-unit
                // corners.
                var rg = new RectangleGeometry( new Rect( 0, 0, width, height ), tlbr.TopLeft, tlbr.TopLeft );
                rg.Freeze();
                return rg;
            }
            // Returned when there are not exactly three values or their types don't match, such as
            // before layout supplies the sizes.
            return DependencyProperty.UnsetValue;
        }
        public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
        {
            throw new NotSupportedException();
        }
    }
}
