/*
 * Presents one stylist's offer for a single service: price, time parts, display name and whether
 * the user has selected them. Most properties write through to the wrapped
 * StylistServiceInformationTU. StylistLevel is kept only in this object and is filled in by
 * ServiceViewModel from a matching StylistDetailViewModel. ServiceViewModel sums MinutesToComplete
 * and MinutesToProcess for its time range and counts Selected for its summary, receiving Selected
 * changes through its StylistPropertyChanged handler.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NorraRia.Mobile.Core;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model.TransmissionUnits;
using Xamarin.Forms;

namespace NorraRia.Mobile.Model
{
    public class StylistInformationViewModel : INotifyPropertyChanged
    {
        private readonly StylistServiceInformationTU _stylistServiceInformationTU;
        /// <summary>
        /// Held here rather than in the wrapped unit, so a new view model over the same unit starts
        /// with a null level until it is set again.
        /// </summary>
        private string _stylistLevel;

        public StylistInformationViewModel(StylistServiceInformationTU stylistServiceInformationTU)
        {
            _stylistServiceInformationTU = stylistServiceInformationTU;
        }

        /// <summary>
        /// Depends on Selected, which is why the Selected setter also raises Color.
        /// </summary>
        public Color Color => Selected ? ColourExtensions.Green : Color.White;

        public bool Selected
        {
            get => _stylistServiceInformationTU.Selected;
            set
            {
                if (value == _stylistServiceInformationTU.Selected)
                    return;

                _stylistServiceInformationTU.Selected = value;
                // Raised by name, so ServiceViewModel.StylistPropertyChanged reacts to this
                // notification and not to the Color one that follows.
                OnPropertyChanged(nameof(Selected));
                OnPropertyChanged(nameof(Color));
            }
        }

        public int StylistId
        {
            get => _stylistServiceInformationTU.StylistId;
            set
            {
                if (_stylistServiceInformationTU.StylistId == value)
                    return;

                _stylistServiceInformationTU.StylistId = value;
                OnPropertyChanged(nameof(StylistId));
            }
        }

        public string StylistLevel
        {
            get => _stylistLevel;
            set
            {
                if (_stylistLevel == value)
                    return;

                _stylistLevel = value;
                OnPropertyChanged(nameof(StylistLevel));
            }
        }

        public string KnownAs
        {
            get => _stylistServiceInformationTU.KnownAs;
            set
            {
                if (_stylistServiceInformationTU.KnownAs == value)
                    return;

                _stylistServiceInformationTU.KnownAs = value;
                OnPropertyChanged(nameof(KnownAs));
            }
        }

        public decimal Price
        {
            get => _stylistServiceInformationTU.Price;
            set
            {
                if (_stylistServiceInformationTU.Price == value)
                    return;

                _stylistServiceInformationTU.Price = value;
                OnPropertyChanged(nameof(Price));
            }
        }

        /// <summary>
        /// Added to MinutesToProcess by ServiceViewModel.ServiceTimes to give this stylist's total
        /// for the service; setting either one raises only its own change, not a ServiceTimes
        /// change.
        /// </summary>
        public int MinutesToComplete
        {
            get => _stylistServiceInformationTU.MinutesToComplete;
            set
            {
                if (_stylistServiceInformationTU.MinutesToComplete == value)
                    return;

                _stylistServiceInformationTU.MinutesToComplete = value;
                OnPropertyChanged(nameof(MinutesToComplete));
            }
        }

        public int MinutesToProcess
        {
            get => _stylistServiceInformationTU.MinutesToProcess;
            set
            {
                if (_stylistServiceInformationTU.MinutesToProcess == value)
                    return;

                _stylistServiceInformationTU.MinutesToProcess = value;
                OnPropertyChanged(nameof(MinutesToProcess));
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
