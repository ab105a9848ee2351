/*
 * Base for the page view models. It keeps a page title and a loading flag that raise
 * PropertyChanged only when their value changes, a navigation handle for commands, and the page
 * being driven; subclasses raise their own changes through OnPropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Core;
using Xamarin.Forms;

namespace NorraRia.Mobile.PageViewModels
{
    public abstract class PageViewModel : INotifyPropertyChanged, INavigatingViewModel
    {
        private bool _isLoading = true;
        private ICommand _returnToMainPageCommand;
        public IViewModelNavigation ViewModelNavigation { get; set; }
        /// <summary>
        /// Created on first read and then reused; ViewModelNavigation must be set before the
        /// command runs.
        /// </summary>
        public ICommand ReturnToMainPageCommand => _returnToMainPageCommand ?? (_returnToMainPageCommand = new Command(x => { ViewModelNavigation.PopToMainPage(); }));
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (_title == value) return;
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }


        public Page Page;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value)
                {
                    return;
                }
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }


        /// <summary>
        /// A null property name tells bindings that every property may have changed, so they read
        /// them all again.
        /// </summary>
        public void RaiseAllProperties()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }




        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
