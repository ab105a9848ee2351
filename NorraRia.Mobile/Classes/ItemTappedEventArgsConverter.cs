/*
 * A value converter that unwraps a list's ItemTappedEventArgs to the tapped item, so a binding on
 * the event arguments yields the item itself.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes
{
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value, null included, throws ArgumentException rather than passing
            // through.
            if (!(value is ItemTappedEventArgs itemTappedArgs))
            {
                throw new ArgumentException("Expected TappedEventArgs as value", nameof(value));
            }

            return itemTappedArgs.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
