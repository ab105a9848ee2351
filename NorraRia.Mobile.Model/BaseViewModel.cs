/*
 * Base view model that raises PropertyChanged only when a stored value really changes. Property
 * setters pass their backing field to SetProperty, which compares using the default equality
 * comparer for T. On a change it writes the field, runs an optional callback, and then raises the
 * event under the caller's property name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace NorraRia.Mobile.Model
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool isBusy = false;

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        private string title = string.Empty;

        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="backingStore">The backing store.</param>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="onChanged">The on changed.</param>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            // Returns false and notifies nobody when the values are equal, so setting the same
            // value again raises nothing.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // The callback runs after the field holds the new value but before PropertyChanged
            // listeners are told.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName]string propertyName = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
