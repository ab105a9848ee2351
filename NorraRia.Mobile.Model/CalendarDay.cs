/*
 * One cell of a month calendar grid, placed by row and column, that works out its own date from
 * the grid's first day. The constructor fixes the cell's position and then calls Update. Update
 * sets the selectable state and the date, and hides the cell. Callers must then call
 * ProcessVisibility, which shows the cell only if its month matches the selected date's month.
 * IsSelectable decides the cell's text and background colours. Tapping a selectable cell raises
 * PropertyChanged named "SelectedDate", which is not a property of this class. A listener can use
 * it as a selection signal and read Date.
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
    public class CalendarDay : INotifyPropertyChanged
    {
        private Color _backgroundColour;
        private int _col;
        private DateTime _date;

        private bool _isSelectable;

        private bool _isVisible;
        private int _row;
        private Command _selectDateCommand;
        private Color _textColour;

        public CalendarDay(DateTime startOfCalendar, DateTime selectedDate, int column, int row)
        {
            // Column and Row must be set before Update, because Update reads _row and _col to
            // place the date.
            Column = column;
            Row = row;
            // These colours match the unselectable look. Update is called with false, which equals
            // the field's default, so IsSelectable's setter returns early and never sets them
            // itself.
            TextColour = ColourExtensions.DarkTextColour;
            BackgroundColour = Color.Transparent;
            Update(startOfCalendar, selectedDate, false);
        }

        /// <summary>
        /// The date whose month ProcessVisibility compares against. Only Update sets it.
        /// </summary>
        private DateTime _selectedDate { get; set; }


        public ICommand SelectDateCommand
        {
            get { return _selectDateCommand ?? (_selectDateCommand = new Command(x => { HandleSelectDate(); })); }
        }

        public bool IsSelectable
        {
            get { return _isSelectable; }
            set
            {
                if (value == _isSelectable)
                {
                    return;
                }

                _isSelectable = value;
                // Selectable cells show white text on green, and others show dark text on a
                // transparent background. IsSelectable is the only place these colours are
                // switched after construction.
                TextColour = _isSelectable ? Color.White : ColourExtensions.DarkTextColour;
                BackgroundColour = _isSelectable ? ColourExtensions.Green : Color.Transparent;
                OnPropertyChanged(nameof(IsSelectable));
            }
        }

        public Color TextColour
        {
            get { return _textColour; }
            set
            {
                if (value == _textColour)
                {
                    return;
                }

                _textColour = value;
                OnPropertyChanged(nameof(TextColour));
            }
        }

        public Color BackgroundColour
        {
            get { return _backgroundColour; }
            set
            {
                if (value == _backgroundColour)
                {
                    return;
                }

                _backgroundColour = value;
                OnPropertyChanged(nameof(BackgroundColour));
            }
        }


        public string Text { get; private set; }

        public DateTime Date
        {
            get { return _date; }
            set
            {
                if (value == _date)
                {
                    return;
                }

                _date = value;
                // Text is the day of the month without padding, for example "7". Both Date and
                // Text are announced, because Text has no notifying setter of its own.
                Text = _date.Day.ToString();
                OnPropertyChanged(nameof(Date));
                OnPropertyChanged(nameof(Text));
            }
        }



        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (value == _isVisible)
                {
                    return;
                }

                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public int Column
        {
            get { return _col; }
            set
            {
                if (value == _col)
                {
                    return;
                }

                _col = value;
                OnPropertyChanged(nameof(Column));
            }
        }

        public int Row
        {
            get { return _row; }
            set
            {
                if (value == _row)
                {
                    return;
                }

                _row = value;
                OnPropertyChanged(nameof(Row));
            }
        }

        /// <summary>
        /// Can be called again to reuse the cell for another month. Each call hides the cell until
        /// ProcessVisibility runs.
        /// </summary>
        public void Update(DateTime startOfCalendar, DateTime selectDate, bool isSelectable)
        {
            IsSelectable = isSelectable;
            _selectedDate = selectDate;

            // Row 0, column 0 is startOfCalendar; each row adds 7 days. Example: row 2, column 3
            // gives 2*7+3 = 17 days later.
            Date = startOfCalendar.AddDays((_row + 1) * 7 + _col - 7);
            IsVisible = false;
        }

        public void ProcessVisibility()
        {
            // Compares month numbers only. For example, a cell showing the last days of the
            // previous month stays hidden, and the year plays no part.
            IsVisible = Date.Month.Equals(_selectedDate.Month);
        }

        private void HandleSelectDate()
        {
            // Taps on cells that are not selectable are ignored.
            if (IsSelectable)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedDate"));
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
