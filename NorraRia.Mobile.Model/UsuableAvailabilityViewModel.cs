/*
 * Wraps a UsuableAvailability for binding. Each of its three properties reads from and writes
 * through to the wrapped object, and a setter raises a change event only when the new value
 * differs from the stored one. Nothing here checks that AvailableFrom comes before AvailableTo, or
 * relates either of them to Duration.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NorraRia.Mobile.Core;
using NorraRia.Mobile.Model.TransmissionUnits;

namespace NorraRia.Mobile.Model
{
    public class UsuableAvailabilityViewModel : INotifyPropertyChanged
    {
        private readonly UsuableAvailability _usuableAvailability;

        public UsuableAvailabilityViewModel(UsuableAvailability usuableAvailability)
        {
            _usuableAvailability = usuableAvailability;
        }

        public DateTime AvailableFrom
        {
            get => _usuableAvailability.AvailableFrom;
            set
            {
                // DateTime equality compares ticks only, so a value that differs only in Kind
                // counts as unchanged and is not written.
                if (_usuableAvailability.AvailableFrom == value)
                    return;

                _usuableAvailability.AvailableFrom = value;
                OnPropertyChanged(nameof(AvailableFrom));
            }
        }

        public DateTime AvailableTo
        {
            get => _usuableAvailability.AvailableTo;
            set
            {
                if (_usuableAvailability.AvailableTo == value)
                    return;

                _usuableAvailability.AvailableTo = value;
                OnPropertyChanged(nameof(AvailableTo));
            }
        }

        public int Duration
        {
            get => _usuableAvailability.Duration;
            set
            {
                if (_usuableAvailability.Duration == value)
                    return;

                _usuableAvailability.Duration = value;
                OnPropertyChanged(nameof(Duration));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
