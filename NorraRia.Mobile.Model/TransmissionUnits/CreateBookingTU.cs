/*
 * Gathers everything needed to search for, confirm and pay for a booking: the chosen stylist,
 * date, services, slots, mode flags and a result status. Card payment results are stored in the
 * PaymentSense fields. CalculateDeposits must run after BookingToConfirm and its BookingServices
 * are filled in. It writes a deposit onto each booking service, and DepositAmount then adds those
 * deposits into one total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorraRia.Mobile.Core.Extensions;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class CreateBookingTU
    {
        public int ClientId { get; set; }
        public int SalonId { get; set; }
        public int BookingId { get; set; }
        public int PendingBookingId { get; set; }
        public string ErrorMessage { get; set; }

        public int? SelectedStylistId { get; set; }
        public BookingTU BookingToConfirm { get; set; }
        public bool AutoSearch { get; set; }
        public bool AlternativeTimeSelection { get; set; }
        public DateTime SelectedDate { get; set; }
        public DateTime? SelectedStartDateTime { get; set; }
        public List<ServiceTU> SelectedServices { get; set; }
        public List<DailyBookingSlotTU> DailyBookingSlots { get; set; }
        public bool MakeBooking { get; set; }
        public bool MakePendingBooking { get; set; }
        /// <summary>
        /// A public field rather than a property, set to "Mobile App" by default.
        /// </summary>
        public string Source = "Mobile App";
        public CreateBookingStatus Status { get; set; }
        public bool Cancelling { get; set; }
        public bool Rebooking { get; set; }
        public bool Reschedule { get; set; }

        public string OrderId { get; set; }
        public string PaymentSenseAuthCode { get; set; }
        public decimal? PaymentSenseDeposit { get; set; }
        public int? PaymentSenseStatusCode { get; set; }

        /// <summary>
        /// True only when the gateway status code is exactly 0, an auth code is present and a
        /// positive deposit was recorded; any null among these makes it false.
        /// </summary>
        public bool HasPaymentSenseDeposit =>
            PaymentSenseStatusCode != null && !string.IsNullOrEmpty(PaymentSenseAuthCode) &&
            PaymentSenseDeposit != null && PaymentSenseStatusCode != null &&
            PaymentSenseStatusCode.Equals(0) && PaymentSenseDeposit > 0;

        /// <summary>
        /// Adds up the deposits already on BookingToConfirm's services, so it shows nothing useful
        /// until CalculateDeposits has run; it is zero when there is no booking or no service list.
        /// </summary>
        public decimal DepositAmount
        {
            get
            {
                var booking = BookingToConfirm;
                return booking?.BookingServices?.Sum(x => x.Deposit) ?? decimal.Zero;
            }
        }

        /// <summary>
        /// Assigns deposits to booking services.
        /// </summary>
        /// <param name="selectedServices">The selected services.</param>
        public void CalculateDeposits(List<ServiceViewModel> selectedServices)
        {
            // If nothing to assign to, finish
            if (BookingToConfirm?.BookingServices == null)
                return;

            // selectedServices must not be null, because FirstOrDefault throws on a null source.
            foreach (var bookingServiceTU in BookingToConfirm.BookingServices)
            {
                // Find application service for this booking service
                var service = selectedServices.FirstOrDefault(x => x.ServiceId.Equals(bookingServiceTU.ServiceId));
                // A booking service with no matching selected service, or with deposits turned
                // off, keeps whatever Deposit it already had.
                if (service == null)
                    continue;

                // Check to see if deposits enabled, if not then skip
                if (!service.Service.EnableOnlineBookingDesposit)
                    continue;

                // A fixed amount takes priority over a percentage; a percentage is only used when
                // the whole-pounds value is zero or less.
                if (service.Service.OnlineBookingDepositWholePounds > 0)
                {
                    // The deposit is capped at the price: a fixed 10 on a price of 8 gives 8, and
                    // on a price of 20 gives 10.
                    bookingServiceTU.Deposit = service.Service.OnlineBookingDepositWholePounds > bookingServiceTU.Price ? bookingServiceTU.Price : service.Service.OnlineBookingDepositWholePounds;
                }
                else if (service.Service.OnlineBookingDepositPercentage > 0)
                {
                    // For example, 25 percent of a price of 40 gives a deposit of 10.
                    bookingServiceTU.Deposit = bookingServiceTU.Price * service.Service.OnlineBookingDepositPercentage / 100;
                }
            }
        }

        public enum CreateBookingStatus
        {
            Success,
            Failure,
            SlotNotAvailable
        }
    }
}
