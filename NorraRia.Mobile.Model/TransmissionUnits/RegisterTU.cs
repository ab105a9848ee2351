/*
 * Holds the registration form for a new client: names, address, contact numbers, email, consent
 * flags and the chosen title and gender, along with the lists the user picks them from. The
 * data-annotation attributes let a validator reject an empty forename, surname or mobile number
 * and names longer than 200 characters. The form reports its result through RegisterStatus and
 * ErrorMessage.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NorraRia.Mobile.Model.TransmissionUnits
{
    public class RegisterTU
    {
        public int CustomerId { get; set; }
        public int ClientId { get; set; }
        // Set to Required to make UI intereaction more simple
        [Required(ErrorMessage = "This field is required"), MaxLength(200)]
        public string Forename { get; set; }
        // Set to Required to make UI intereaction more simple
        [Required(ErrorMessage = "This field is required"), MaxLength(200)]
        public string Surname { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        public string Country { get; set; }
        public string Postcode { get; set; }
        // Set to Required to make UI intereaction more simple
        [Required(ErrorMessage = "This field is required")]
        public string MobileNumber { get; set; }
        /// <summary>
        /// Only needs to be filled in; nothing in this class checks that it matches MobileNumber.
        /// </summary>
        [Required(ErrorMessage = "This field is required")]
        public string ConfirmMobileNumber { get; set; }
        /// <summary>
        /// The EmailAddress attribute accepts a null or empty value, so the email is optional and
        /// only its format is checked.
        /// </summary>
        [EmailAddress]
        public string EmailAddress { get; set; }
        public string HomePhone { get; set; }
        public string ErrorMessage { get; set; }
        public bool AllowMarketing { get; set; }
        public bool AllowBookingNotificationMessages { get; set; }
        public RegisterStatus Status { get; set; }
        public List<HonorificTU> Honorifics { get; set; }
        public List<GenderTU> Genders { get; set; }
        /// <summary>
        /// SelectedHonorific and SelectedGender are expected to be items from Honorifics and
        /// Genders, but nothing here enforces it.
        /// </summary>
        public HonorificTU SelectedHonorific { get; set; }
        public GenderTU SelectedGender { get; set; }

        public enum RegisterStatus
        {
            Success,
            AlreadyExists,
            Failure,
            CommsError
        }
    }
}
