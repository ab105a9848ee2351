/*
 * Lets the user pick one client of a salon and then opens the next page for that client. The page
 * type fixed at construction decides whether that page is service selection for a new booking or
 * the client's existing bookings. The client id travels in the tapped button's BindingContext
 * rather than in a field.
 */
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using NorraRia.Mobile.Views.Pages;
using System;
using Xamarin.Forms;

namespace NorraRia.Mobile.PageViewModels
{
    public class SelectClientViewModel : PageViewModel
    {
        /// <summary>
        /// Picks where ActionClient goes: MakeBooking opens service selection for the chosen
        /// client, and any other value opens that client's bookings.
        /// </summary>
        public enum PageType
        {
            Bookings,
            MakeBooking
        }

        private ClientLoginTU _clientLoginTU;
        private readonly PageType _pageType;
        private Salon _salon;

        public SelectClientViewModel(Salon salon, ClientLoginTU clientLoginTU, PageType pageType)
        {
            Title = "Select Client";
            Salon = salon;
            ClientLoginTU = clientLoginTU;
            _pageType = pageType;
        }

        public ClientLoginTU ClientLoginTU
        {
            get => _clientLoginTU;
            set
            {
                try
                {
                    if (value == _clientLoginTU)
                    {
                        return;
                    }
                    _clientLoginTU = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public Salon Salon
        {
            get => _salon;
            set
            {
                try
                {
                    if (value == _salon)
                    {
                        return;
                    }
                    _salon = value;
                    OnPropertyChanged();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Click handler for a client button whose BindingContext must hold the client id as an
        /// int. It is async void, so an exception from the navigation push is not returned to
        /// whoever raised the click.
        /// </summary>
        public async void ActionClient(object sender, EventArgs args)
        {
            var btn = sender as Button;

            // A sender that isn't a Button, or a binding context that isn't a boxed int, ends the
            // handler without navigating.
            if (!(btn?.BindingContext is int clientId))
            {
                return;
            }

            if (_pageType.Equals(PageType.MakeBooking))
            {
                await ViewModelNavigation.PushAsync(new SelectServicePageViewModel(Salon, clientId, null, false, false));
            }
            else
            {
                await ViewModelNavigation.PushAsync(new BookingsViewModel(Salon, clientId));
            }
        }
    }
}
