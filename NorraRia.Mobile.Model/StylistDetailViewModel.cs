/*
 * Wraps a StylistDetailTU for binding, writing each property straight through to it and raising a
 * change event only when the value differs. ServiceViewModel reads StylistId and StylistLevel from
 * these objects to copy levels onto its per-service stylists. Every setter runs inside a try block
 * that writes any exception to the console and then returns, so a failed write or a failing change
 * handler does not reach the caller.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using NorraRia.Mobile.Core;
using NorraRia.Mobile.Model.TransmissionUnits;

namespace NorraRia.Mobile.Model
{
    public class StylistDetailViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The getters read this unit directly and sit outside any try block, so the setters'
        /// exception handling does not cover them.
        /// </summary>
        private readonly StylistDetailTU _stylistDetailTU;

        public StylistDetailViewModel(StylistDetailTU stylistDetailTU) => _stylistDetailTU = stylistDetailTU;

        /// <summary>
        /// A plain auto-property: setting it raises no change event.
        /// </summary>
        public byte[] PhotographBytes { get; set; }

        public int StylistId
        {
            get => _stylistDetailTU.StylistId;
            set
            {
                // The try block also covers the PropertyChanged invocation, so exceptions thrown
                // by subscribers are caught and written to the console as well.
                try
                {
                    if (value == _stylistDetailTU.StylistId)
                        return;

                    _stylistDetailTU.StylistId = value;
                    OnPropertyChanged(nameof(StylistId));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public string StylistLevel
        {
            get => _stylistDetailTU.StylistLevel;
            set
            {
                try
                {
                    if (value == _stylistDetailTU.StylistLevel)
                        return;

                    _stylistDetailTU.StylistLevel = value;
                    OnPropertyChanged(nameof(StylistLevel));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public string Surname
        {
            get => _stylistDetailTU.Surname;
            set
            {
                try
                {
                    if (value == _stylistDetailTU.Surname)
                        return;

                    _stylistDetailTU.Surname = value;
                    OnPropertyChanged(nameof(Surname));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public string FirstName
        {
            get => _stylistDetailTU.FirstName;
            set
            {
                try
                {
                    if (value == _stylistDetailTU.FirstName)
                        return;

                    _stylistDetailTU.FirstName = value;
                    OnPropertyChanged(nameof(FirstName));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public string KnownAs
        {
            get => _stylistDetailTU.KnownAs;
            set
            {
                try
                {
                    if (value == _stylistDetailTU.KnownAs)
                        return;

                    _stylistDetailTU.KnownAs = value;
                    OnPropertyChanged(nameof(KnownAs));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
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
