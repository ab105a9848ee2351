/*
 * One time slot that can be picked. It keeps a TimeSpan and its display string in step through the
 * Time setter. When its command fires, it raises PropertyChanged named "SelectedTime" so a
 * listener can read Time.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using NorraRia.Mobile.Core;
using NorraRia.Mobile.Core.Extensions;
using Xamarin.Forms;

namespace NorraRia.Mobile.Model
{
   public class CalendarTime : INotifyPropertyChanged
    {
        private Command _selectTimeCommand;

        private TimeSpan _time;
        private string _timeAsString;

        public CalendarTime(TimeSpan time)
        {
            // For a zero TimeSpan, the Time setter sees no change and returns early without
            // building the string. The next line therefore sets TimeAsString explicitly for every
            // case.
            Time = time;
            TimeAsString = _time.OutputTime(true);
        }

        public ICommand SelectTimeCommand
        {
            // Built on first read and cached; the command parameter is unused.
            get { return _selectTimeCommand ?? (_selectTimeCommand = new Command(x => { HandleSelectTime(); })); }
        }

        public TimeSpan Time
        {
            get { return _time; }
            set
            {
                if (value == _time)
                {
                    return;
                }

                _time = value;
                // The string is refreshed before Time is announced, so a listener handling the
                // Time change reads a matching TimeAsString.
                TimeAsString = _time.OutputTime(true);
                OnPropertyChanged(nameof(Time));
            }
        }

        public string TimeAsString
        {
            get { return _timeAsString; }
            set
            {
                if (value == _timeAsString)
                {
                    return;
                }

                _timeAsString = value;
                OnPropertyChanged(nameof(TimeAsString));
            }
        }

        private void HandleSelectTime()
        {
            // Unlike CalendarDay, this fires on every tap with no selectable check.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedTime"));
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
