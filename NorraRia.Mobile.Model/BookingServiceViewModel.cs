/*
 * Bindable record of one service within a booking: which service and stylist, the price, the start
 * time and the durations. Each setter ignores a value equal to the current one. Otherwise it
 * stores the value and raises PropertyChanged for that property alone. Description is built fresh
 * on every read from the start time, service name and stylist name. No setter raises a change for
 * Description, so a view bound to it is not told when those parts change.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NorraRia.Mobile.Core;
using NorraRia.Mobile.Core.Extensions;

namespace NorraRia.Mobile.Model
{
    public class BookingServiceViewModel : INotifyPropertyChanged
    {
        private int _bookingServiceId;
        /// <summary>
        /// Time of day as an offset. BookingViewModel adds its TotalMinutes to the booking's date
        /// to get the booking's start.
        /// </summary>
        private TimeSpan _bookingServiceStartTime;
        private decimal _price;
        private int _processTime;
        private int _serviceDuration;
        private int _serviceId;
        private string _serviceName;
        private int _stylistId;
        private string _stylistName;

        public int BookingServiceId
        {
            get { return _bookingServiceId; }
            set
            {
                if (_bookingServiceId == value)
                {
                    return;
                }

                _bookingServiceId = value;
                OnPropertyChanged(nameof(BookingServiceId));
            }
        }

        public int ServiceId
        {
            get { return _serviceId; }
            set
            {
                if (_serviceId == value)
                {
                    return;
                }

                _serviceId = value;
                OnPropertyChanged(nameof(ServiceId));
            }
        }

        public string ServiceName
        {
            get { return _serviceName; }
            set
            {
                // String == compares by value, so two equal strings, or two nulls, count as no
                // change.
                if (_serviceName == value)
                {
                    return;
                }

                _serviceName = value;
                OnPropertyChanged(nameof(ServiceName));
            }
        }

        public int StylistId
        {
            get { return _stylistId; }
            set
            {
                if (_stylistId == value)
                {
                    return;
                }

                _stylistId = value;
                OnPropertyChanged(nameof(StylistId));
            }
        }

        public string StylistName
        {
            get { return _stylistName; }
            set
            {
                if (_stylistName == value)
                {
                    return;
                }

                _stylistName = value;
                OnPropertyChanged(nameof(StylistName));
            }
        }

        /// <summary>
        /// Decimal == compares numerically, so 10.0 and 10.00 are treated as the same price and
        /// raise nothing.
        /// </summary>
        public decimal Price
        {
            get { return _price; }
            set
            {
                if (_price == value)
                {
                    return;
                }

                _price = value;
                OnPropertyChanged(nameof(Price));
            }
        }

        public TimeSpan BookingServiceStartTime
        {
            get { return _bookingServiceStartTime; }
            set
            {
                if (_bookingServiceStartTime == value)
                {
                    return;
                }

                _bookingServiceStartTime = value;
                OnPropertyChanged(nameof(BookingServiceStartTime));
            }
        }

        public int ServiceDuration
        {
            get { return _serviceDuration; }
            set
            {
                if (_serviceDuration == value)
                {
                    return;
                }

                _serviceDuration = value;
                OnPropertyChanged(nameof(ServiceDuration));
            }
        }

        public int ProcessTime
        {
            get { return _processTime; }
            set
            {
                if (_processTime == value)
                {
                    return;
                }

                _processTime = value;
                OnPropertyChanged(nameof(ProcessTime));
            }
        }

        /// <summary>
        /// Joins the formatted start time, the service name and the stylist name into one line, in
        /// the form "&lt;time&gt; - &lt;service&gt; with &lt;stylist&gt;".
        /// BookingViewModel.Description stacks one such line per service.
        /// </summary>
        public string Description => $"{BookingServiceStartTime.OutputTime(true)} - {ServiceName} with {StylistName}";


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual, so a subclass can react to or redirect every notification the setters raise.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
