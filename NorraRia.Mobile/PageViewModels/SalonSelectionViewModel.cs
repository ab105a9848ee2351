/*
 * Holds the salon list for the selection page and opens a salon's summary when one is chosen.
 * Assigning a list raises its change; when the list holds exactly one salon, it goes straight to
 * that salon's summary without waiting for a choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Views.Pages;
using Xamarin.Essentials;



namespace NorraRia.Mobile.PageViewModels
{
    public class SalonSelectionViewModel : PageViewModel
    {
        List<Salon> _salons;

        public SalonSelectionViewModel()
        {
            Title = "Main Page";
        }

        public List<Salon> Salons
        {
            get => _salons;
            set
            {
                try
                {
                    if (value == _salons)
                        return;
    
                    _salons = value;
                    OnPropertyChanged(nameof(Salons));

                    if (_salons != null && _salons.Count == 1)
                        HandleItemSelected(_salons.FirstOrDefault());
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public void HandleItemSelected(Salon salon)
        {
            // The push is not awaited, so this method returns before the navigation finishes.
            ViewModelNavigation.PushAsync(new SalonSummaryViewModel { Salon = salon });
        }
    }
}
