/*
 * Bindable card for one client booking in a list. It holds the booking's ids, date, services and
 * status, plus corner radii, padding and a selected flag that shape how it looks. Setting IsFirst
 * or IsLast rounds the card's top or bottom corners, so the ends of a list can form one rounded
 * group. The two commands signal intent by setting BookingAction to a value and at once back to
 * Unset. A listener therefore gets two PropertyChanged events per tap and must read BookingAction
 * during the first one. Date-related text and flags are computed from BookingDate and
 * BookingServices on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using NorraRia.Mobile.Core;
using NorraRia.Mobile.Core.Extensions;
using Xamarin.Forms;

namespace NorraRia.Mobile.Model
{
    public class BookingViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Typed as the nested enum Action declared below, which hides System.Action inside this
        /// class.
        /// </summary>
        private Action _bookingAction;
        private ICommand _bookingCommand;
        private DateTime _bookingDate;
        private int _bookingId;
        private List<BookingServiceViewModel> _bookingServices;
        private int _bookingStatusId;
        private ICommand _cancelBookingCommand;
        private int _clientId;
        private double _cornerRadiusBottomLeft;
        private double _cornerRadiusBottomRight;
        private double _cornerRadiusTopLeft;
        private double _cornerRadiusTopRight;
        private bool _isFirst;
        private bool _isLast;
        private double _paddingBottom;
        private double _paddingLeft;
        private double _paddingRight;
        private double _paddingTop;
        private bool _selected;

        /// <summary>
        /// The fields already start at zero, so the four radius assignments and the two vertical
        /// paddings fail the 0.001 check and raise nothing. Only the horizontal paddings of 5 raise
        /// events.
        /// </summary>
        public BookingViewModel()
        {
            CornerRadiusBottomRight = 0;
            CornerRadiusTopLeft = 0;
            CornerRadiusTopRight = 0;
            CornerRadiusBottomLeft = 0;

            PaddingTop = 0;
            PaddingBottom = 0;

            PaddingRight = 5;
            PaddingLeft = 5;
        }

        public ICommand BookingCommand
        {
            get
            {
                // Created on first read and cached, so every binding gets the same command
                // instance. The command parameter is ignored.
                return _bookingCommand ?? (_bookingCommand = new Command(x => { HandleBookingAction(); }));
            }
        }

        public ICommand CancelBookingCommand
        {
            get
            {
                return _cancelBookingCommand ?? (_cancelBookingCommand = new Command(x => { HandleCancelBookingAction(); }));
            }
        }

        public double CornerRadiusTopLeft
        {
            get { return _cornerRadiusTopLeft; }
            set
            {
                // Doubles within 0.001 of each other count as equal. For example, going from 5 to
                // 5.0005 neither stores the value nor notifies.
                if (Math.Abs(_cornerRadiusTopLeft - value) < 0.001)
                {
                    return;
                }

                _cornerRadiusTopLeft = value;
                OnPropertyChanged(nameof(CornerRadiusTopLeft));
            }
        }

        public double CornerRadiusTopRight
        {
            get { return _cornerRadiusTopRight; }
            set
            {
                if (Math.Abs(_cornerRadiusTopRight - value) < 0.001)
                {
                    return;
                }

                _cornerRadiusTopRight = value;
                OnPropertyChanged(nameof(CornerRadiusTopRight));
            }
        }

        public double CornerRadiusBottomLeft
        {
            get { return _cornerRadiusBottomLeft; }
            set
            {
                if (Math.Abs(_cornerRadiusBottomLeft - value) < 0.001)
                {
                    return;
                }

                _cornerRadiusBottomLeft = value;
                OnPropertyChanged(nameof(CornerRadiusBottomLeft));
            }
        }


        /// <summary>
        /// Computed from _selected on each read; the Selected setter raises the change notice for
        /// this property.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                if (!_selected)
                {
                    return Color.White;
                }

                return ColourExtensions.Green;
            }
        }

        public double CornerRadiusBottomRight
        {
            get { return _cornerRadiusBottomRight; }
            set
            {
                if (Math.Abs(_cornerRadiusBottomRight - value) < 0.001)
                {
                    return;
                }

                _cornerRadiusBottomRight = value;
                OnPropertyChanged(nameof(CornerRadiusBottomRight));
            }
        }

        /// <summary>
        /// Compares enum values, so only an actual change of action raises an event. This lets the
        /// pulse in HandleBookingAction produce two events.
        /// </summary>
        public Action BookingAction
        {
            get { return _bookingAction; }
            set
            {
                if (_bookingAction == value)
                {
                    return;
                }

                _bookingAction = value;
                OnPropertyChanged(nameof(BookingAction));
            }
        }

        public double PaddingLeft
        {
            get { return _paddingLeft; }
            set
            {
                if (Math.Abs(_paddingLeft - value) < 0.001)
                {
                    return;
                }

                _paddingLeft = value;
                OnPropertyChanged(nameof(PaddingLeft));
            }
        }

        public double PaddingTop
        {
            get { return _paddingTop; }
            set
            {
                if (Math.Abs(_paddingTop - value) < 0.001)
                {
                    return;
                }

                _paddingTop = value;
                OnPropertyChanged(nameof(PaddingTop));
            }
        }

        public double PaddingRight
        {
            get { return _paddingRight; }
            set
            {
                if (Math.Abs(_paddingRight - value) < 0.001)
                {
                    return;
                }

                _paddingRight = value;
                OnPropertyChanged(nameof(PaddingRight));
            }
        }

        public double PaddingBottom
        {
            get { return _paddingBottom; }
            set
            {
                if (Math.Abs(_paddingBottom - value) < 0.001)
                {
                    return;
                }

                _paddingBottom = value;
                OnPropertyChanged(nameof(PaddingBottom));
            }
        }

        /// <summary>
        /// Inside this class the name Action means this enum, not the delegate type.
        /// </summary>
        public enum Action
        {
            Unset,
            RescheduleOrRebook,
            Cancel
        }

        public int BookingId
        {
            get { return _bookingId; }
            set
            {
                if (_bookingId == value)
                {
                    return;
                }

                _bookingId = value;
                OnPropertyChanged(nameof(BookingId));
            }
        }

        public bool IsFirst
        {
            get { return _isFirst; }
            set
            {
                if (_isFirst == value)
                {
                    return;
                }

                // The field is stored before the corner radii change, and IsFirst is announced
                // after them. Listeners to IsFirst therefore see the radii already updated.
                _isFirst = value;
                // Setting rounds the top corners; clearing squares them again.
                if (value)
                {
                    CornerRadiusTopLeft = 5;
                    CornerRadiusTopRight = 5;
                }
                else
                {
                    CornerRadiusTopRight = 0;
                    CornerRadiusTopLeft = 0;
                }

                OnPropertyChanged(nameof(IsFirst));
            }
        }

        public bool IsLast
        {
            get { return _isLast; }
            set
            {
                if (_isLast == value)
                {
                    return;
                }

                // Same ordering as IsFirst: field first, bottom corners next, and the IsLast event
                // last.
                _isLast = value;
                // Setting rounds the bottom corners; clearing squares them again.
                if (value)
                {
                    CornerRadiusBottomLeft = 5;
                    CornerRadiusBottomRight = 5;
                }
                else
                {
                    CornerRadiusBottomRight = 0;
                    CornerRadiusBottomLeft = 0;
                }

                OnPropertyChanged(nameof(IsLast));
            }
        }

        public int ClientId
        {
            get { return _clientId; }
            set
            {
                if (_clientId == value)
                {
                    return;
                }

                _clientId = value;
                OnPropertyChanged(nameof(ClientId));
            }
        }

        public int BookingStatusId
        {
            get { return _bookingStatusId; }
            set
            {
                if (_bookingStatusId == value)
                {
                    return;
                }

                _bookingStatusId = value;
                OnPropertyChanged(nameof(BookingStatusId));
            }
        }

        public DateTime BookingDate
        {
            get { return _bookingDate; }
            set
            {
                if (_bookingDate == value)
                {
                    return;
                }

                _bookingDate = value;
                OnPropertyChanged(nameof(BookingDate));
            }
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (_selected == value)
                {
                    return;
                }

                _selected = value;
                OnPropertyChanged(nameof(Selected));
                // BorderColor has no setter and depends on _selected, so it must be announced here
                // or bound borders would not update.
                OnPropertyChanged(nameof(BorderColor));
            }
        }


        /// <summary>
        /// Returns BookingDate moved forward by the start offset of the earliest service. For
        /// example, with BookingDate at midnight and services starting at 14:30 and 11:00, the
        /// earliest is 11:00, which is 660 minutes, so the result is 11:00 that day. An empty list
        /// returns BookingDate unchanged. BookingServices must already be set, because OrderBy is
        /// called on it.
        /// </summary>
        public DateTime BookingDateTime
        {
            get
            {
                var bookingDate = BookingDate;

                var firstService = BookingServices.OrderBy(x => x.BookingServiceStartTime).FirstOrDefault();
                if (firstService != null)
                {
                    bookingDate = bookingDate.AddMinutes(firstService.BookingServiceStartTime.TotalMinutes);
                }

                return bookingDate;
            }
        }

        /// <summary>
        /// Abbreviated month name from the current culture, upper-cased. For example, an English
        /// culture gives "MAR".
        /// </summary>
        public string Month => BookingDate.ToString("MMM").ToUpper();

        public List<BookingServiceViewModel> BookingServices
        {
            get { return _bookingServices; }
            set
            {
                if (_bookingServices == value)
                {
                    return;
                }

                _bookingServices = value;
                OnPropertyChanged(nameof(BookingServices));
            }
        }

        /// <summary>
        /// Compares the start, date and time, against the current time, so a booking later today
        /// counts as future.
        /// </summary>
        public bool IsFutureBooking => BookingDateTime >= DateTime.Now;
        /// <summary>
        /// One line per service, in list order rather than by start time. Every line, including the
        /// last, ends with a newline.
        /// </summary>
        public string Description
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var service in BookingServices)
                {
                    sb.AppendLine(service.Description);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Looks only at the date against today. A booking dated today reads "Tap to reschedule"
        /// even if its start time has passed, which differs from IsFutureBooking.
        /// </summary>
        public string ActionText => BookingDate < DateTime.Today ? "Tap to rebook" : "Tap to reschedule";


        /// <summary>
        /// Has an event-handler signature but ignores both arguments. It raises PropertyChanged for
        /// BookingId without changing it.
        /// </summary>
        public void BookingActionCommand(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BookingId)));
        }

        private void HandleBookingAction()
        {
            // Setting the action and then resetting it to Unset means the next tap is again a
            // change, so it raises events again.
            BookingAction = Action.RescheduleOrRebook;
            BookingAction = Action.Unset;
        }

        private void HandleCancelBookingAction()
        {
            // Same pulse as HandleBookingAction, but it reports Cancel.
            BookingAction = Action.Cancel;
            BookingAction = Action.Unset;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
