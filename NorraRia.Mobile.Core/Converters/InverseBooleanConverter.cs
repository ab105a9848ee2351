/*
 * Negates a boolean in both directions for Xamarin.Forms bindings; the value is cast to bool, so a
 * null or non-boolean value throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorraRia.Mobile.Core.Converters
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((bool) value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((bool)value);
        }
    }
}
