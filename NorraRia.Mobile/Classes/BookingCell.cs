/*
 * Defines a list cell that carries a booking, a tap command and a selected background colour as
 * bindable properties, and turns the tap command into a tap gesture on its content view. The
 * gesture is rebuilt whenever the command changes and again each time the cell appears, always
 * from the command's current value.
 */
using NorraRia.Mobile.Model;
using System.Windows.Input;
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes
{
    public class BookingCell : ViewCell
    {
        public BookingViewModel Booking
        {
            get { return (BookingViewModel)GetValue(BookingProperty); }
            set { SetValue(BookingProperty, value); }
        }

        public ICommand TappedCommand
        {
            get { return (ICommand)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }

        public Color SelectedBackgroundColor
        {
            get { return (Color)GetValue(SelectedBackgroundColorProperty); }
            set { SetValue(SelectedBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Each change of the bound command rebuilds the tap gesture through
        /// OnTappedCommandChanged.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create("TappedCommandProperty", typeof(ICommand), typeof(BookingCell), null, BindingMode.OneWay, null, OnTappedCommandChanged);
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(BookingCell), Color.Default, BindingMode.OneWay, null);
        public static readonly BindableProperty BookingProperty = BindableProperty.Create("Booking", typeof(BookingViewModel), typeof(BookingCell), null, BindingMode.OneWay, null);

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Rebuilds the gesture from the current TappedCommand. The old and new values are
            // never read, so passing nulls is enough, and this also covers a View assigned after
            // the command was bound.
            OnTappedCommandChanged(this, null, null);
        }

        private static void OnTappedCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = bindable as BookingCell;

            if (cell == null)
            {
                return;
            }

            // Clearing first leaves only the new recognizer on the view. Without it, each
            // appearance or command change would add another recognizer, and one tap would run the
            // command several times.
            cell.View.GestureRecognizers.Clear();
            cell.View.GestureRecognizers.Add(new TapGestureRecognizer() { Command = cell.TappedCommand });
        }
    }
}
