/*
 * Maps a boolean to a brush: a fixed hex color when true, light gray when false.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace RaltaNix.ViewModels.Converters
{
    class BooleanForColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing throws if the value is null or not a bool.
            bool isChecked = (bool)value;

            SolidColorBrush result; 
            if (isChecked)
            {
                result = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFC000"));
            }
            else
            {
                result = new SolidColorBrush(Colors.LightGray);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hands the brush back unchanged instead of recovering a boolean.
            return value;
        }
    }
}
