/*
 * Backs the client login form for one salon. It prefills the mobile number saved in local storage
 * and keeps the buttons and entries enabled in step with the typed values and IsLoading. A login
 * calls the booking service off the main thread; on success it stores the PIN for this salon,
 * registers for push notifications and pops the page. Failures clear the stored PIN. A PIN
 * reminder posts straight to the service. Errors and reminder outcomes reach the page only as
 * ProcessLoginResult and ProcessPinReminderResult messages, each carrying a title and a text.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using Xamarin.Forms;

namespace NorraRia.Mobile.PageViewModels
{
    public class LoginViewModel : PageViewModel
    {
        private bool _isLoggedIn;
        private bool _isMobileOnly;
        private string _mobileNumberOrEmail;
        private string _pin;
        private Command _processLoginCommand;
        private Command _processPinReminderCommand;
        private Salon _salon;

        public LoginViewModel(Salon salon)
        {
            Title = "Login";
            Salon = salon;
            MobileNumberOrEmail = App.CurrentLocalStorage.MobileNumber;
            IsLoading = false;
        }

        public System.Windows.Input.ICommand ProcessPinReminderCommand
        {
            get
            {
                return _processPinReminderCommand ?? (_processPinReminderCommand = new Command(HandleProcessPinReminder));
            }
        }

        public System.Windows.Input.ICommand ProcessLoginCommand
        {
            get { return _processLoginCommand ?? (_processLoginCommand = new Command(HandleProcessLogin)); }
        }

        public string Pin
        {
            get => _pin;
            set
            {
                try
                {
                    if (value == _pin)
                        return;

                    _pin = value;
                    OnPropertyChanged(nameof(Pin));
                    // Apart from LoginButtonEnabled, these depend on IsLoading rather than the
                    // PIN. Raising them here makes bindings re-read them whenever the PIN changes.
                    OnPropertyChanged(nameof(LoginButtonEnabled));
                    OnPropertyChanged(nameof(RegisterButtonEnabled));
                    OnPropertyChanged(nameof(MobileNumberOrEmailIsEnabled));
                    OnPropertyChanged(nameof(PinIsEnabled));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        public bool IsMobileOnly
        {
            get { return _isMobileOnly; }
            set
            {
                try
                {
                    if (value == _isMobileOnly)
                        return;

                    _isMobileOnly = value;
                    OnPropertyChanged(nameof(IsMobileOnly));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        /// <summary>
        /// Login needs both fields non-empty and no request running; a field holding only spaces
        /// counts as filled.
        /// </summary>
        public bool LoginButtonEnabled => !String.IsNullOrEmpty(MobileNumberOrEmail) && !String.IsNullOrEmpty(Pin) && !IsLoading;
        public bool RegisterButtonEnabled => !String.IsNullOrEmpty(MobileEntryPlaceholder) && !IsLoading;

        public string MobileEntryPlaceholder
        {
            get {
                // The hint follows IsMobileOnly, which the Salon setter copies from the salon.
                return _isMobileOnly ? "Mobile number" : "Mobile number of Email address";
            }
        } 

        public string MobileNumberOrEmail
        {
            get => _mobileNumberOrEmail;
            set
            {
                try
                {
                    if (value == _mobileNumberOrEmail)
                        return;

                    _mobileNumberOrEmail = value;
                    OnPropertyChanged(nameof(MobileNumberOrEmail));
                    OnPropertyChanged(nameof(LoginButtonEnabled));
                    OnPropertyChanged(nameof(RegisterButtonEnabled));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }
        public bool MobileNumberOrEmailIsEnabled => !IsLoading;
        public bool PinIsEnabled => !IsLoading;

        public bool IsLoggedIn
        {
            get { return _isLoggedIn; }
            set
            {
                try
                {
                    if (value == _isLoggedIn)
                        return;

                    _isLoggedIn = value;
                    OnPropertyChanged(nameof(IsLoggedIn));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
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
                        return;

                    _salon = value;
                    // Each salon decides through EnableOnlineBookingMobileOnly whether only a
                    // mobile number is accepted. The setting is copied whenever a different salon
                    // is assigned.
                    IsMobileOnly = Salon.EnableOnlineBookingMobileOnly;
                    OnPropertyChanged(nameof(Salon));
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception);
                }
            }
        }

        private async void HandleProcessLogin()
        {
            IsLoading = true;
            // EnsureClientSalon runs before validation, so the client-salon record is ensured even
            // when a field is empty. Its SalonClientId is what the login call sends.
            var clientSalon = App.CurrentLocalStorage.EnsureClientSalon(Salon.CustomerId);
            
            // Empty input ends quietly, with IsLoggedIn false and no message sent.
            if (String.IsNullOrEmpty(MobileNumberOrEmail) || String.IsNullOrEmpty(Pin))
            {
                IsLoggedIn = false;
                IsLoading = false;
                return;
            }
            
            await System.Threading.Tasks.Task.Run(async () =>
            {
                var loginResult =
                    await App.ApiService.LoginAsync(MobileNumberOrEmail, Pin, clientSalon.SalonClientId, Salon.CustomerId);

                // A null result gets the communication error. A reply with any status other than
                // Success is treated as wrong details.
                if (loginResult != null)
                {
                    if (loginResult.Status == ClientLoginTU.ClientLoginStatus.Success)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            try
                            {
                                // The salon id is filled in before SetPinForClientSalon receives
                                // the result, so the result handed to local storage carries this
                                // salon's id.
                                loginResult.SalonId = Salon.CustomerId;

                                //Set Pin for client salon
                                App.CurrentLocalStorage.SetPinForClientSalon(loginResult);

                                //Register for any notifications
                                App.CurrentLocalStorage.EnsureRegisterForPushNotification();
                            }
                            catch (Exception exception)
                            {
                                Console.WriteLine(exception);
                            }

                            // Errors from storage or push registration are only logged and do not
                            // stop the pop. Loading ends before the page is popped.
                            IsLoading = false;
                            
                            await ViewModelNavigation.NorraRiaPopAsync();
                        });
                    }
                    else
                    {
                        IsLoading = false;
                        //clean up for clientsalon
                        App.CurrentLocalStorage.UnsetPinForClientSalon(loginResult);
                        // Messages are sent from the main thread as a two-item array, title first,
                        // then text.
                        Device.BeginInvokeOnMainThread(() => { MessagingCenter.Send(this, "ProcessLoginResult", new[] { "Error", "Your details could not be found or the information entered is incorrect, please try again" }); });
                    }
                }
                else
                {
                    IsLoading = false;
                    Device.BeginInvokeOnMainThread(() => { MessagingCenter.Send(this, "ProcessLoginResult", new[] { "Error", "We are very sorry but we are unable to communicate with the booking service. Please contact the salon directly" }); });
                }
            });
        }

        /// <summary>
        /// Posts directly with a new HttpClient rather than App.ApiService. It sends RemindMe with
        /// the typed number or email as MobileNumber and the typed PIN. Only a Success status gets
        /// the success text. IsLoading ends in every path, including a failed request.
        /// </summary>
        private async void HandleProcessPinReminder()
        {
            IsLoading = true;

            var httpClient = new HttpClient();
            var clientLogin = new ClientLoginTU()
            {
                RemindMe = true,
                MobileNumber = MobileNumberOrEmail,
                Pin = Pin,
                SalonId = Salon.CustomerId
            };

            string url = "https://api.bookingservice.example/api/CustomisedMobileClientLogin".WithApiUrl();
            // An unreachable service, or a reply that is no ClientLoginTU, ends in the catch below.
            try
            {
                var content = await (await httpClient.PostAsJsonAsync(url, clientLogin)).Content.ReadAsStringAsync();
                var response = JsonConvert.DeserializeObject<ClientLoginTU>(content);

                if (response.Status == ClientLoginTU.ClientLoginStatus.Success)
                {
                    MessagingCenter.Send(this, "ProcessPinReminderResult", new[] { "Success", "You should receive your new PIn shortly" });
                }
                else
                {
                    MessagingCenter.Send(this, "ProcessPinReminderResult", new[] { "Error", "Your details could not be found, please try again" });
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                MessagingCenter.Send(this, "ProcessPinReminderResult", new[] { "Error", "We are very sorry but we are unable to communicate with the booking service. Please contact the salon directly" });
            }

            IsLoading = false;
        }
    }
}
