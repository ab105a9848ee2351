/*
 * Backs the registration form for one salon. The constructor stores the salon, which decides
 * whether the contact field asks only for a mobile number. It then puts an empty form model in
 * place and starts a background load of the salon's registration model, which replaces the empty
 * one on the main thread. The form properties read and write that model directly, so what the
 * bindings enter is what gets sent. Registering validates the form, checks that the two contact
 * entries match and posts the model off the UI thread; back on the main thread it either leaves
 * the page or sends a message with the failure text.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using NorraRia.Mobile.Classes.Validators;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.Model.TransmissionUnits;
using NorraRia.Mobile.Views.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;


namespace NorraRia.Mobile.PageViewModels
{
    public class RegisterPageViewModel : PageViewModel
    {
        bool _isLoggedIn;
        bool _isMobileOnly;
        Command _processCancelCommand;
        Command _processRegisterCommand;
        /// <summary>
        /// The form model shared by every field property, the gender and honorific lists and the
        /// register call; it is replaced once the service's model arrives.
        /// </summary>
        RegisterTU _registerTU;
        Salon _salon;

        public RegisterPageViewModel(Salon salon)
        {
            Title = "Register";

            // Salon is set first because its setter sets IsMobileOnly, and GetRegistration reads
            // its CustomerId.
            this.Salon = salon;
            // An empty model is in place before the service replies, so the field getters, Genders
            // and Honorifics have something to read while the load runs.
            RegisterTU = new RegisterTU();
            // Enabled follows IsLoading, so it is raised whenever IsLoading is.
            PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(IsLoading)) OnPropertyChanged(nameof(Enabled)); };
            // Started without awaiting, so the constructor returns while the load is still
            // running.
            GetRegistration();
        }

        public string Forename
        {
            get
            {
                // Each field getter reads through the model and shows an empty string when there
                // is none.
                if (RegisterTU != null)
                {
                    return RegisterTU.Forename;
                }
                return string.Empty;
            }
            set
            {
                // If the model is null, the comparison throws and the catch only logs it, so the
                // typed value is dropped and no change is raised; the other field setters follow
                // the same pattern.
                try
                {
                    // An unchanged value raises nothing, so a two-way binding's own write does not
                    // come back as a second notification.
                    if (value == RegisterTU.Forename)
                        return;
    
                    RegisterTU.Forename = value;
                    OnPropertyChanged(nameof(Forename));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }
        public string Surname
        {
            get
            {
                if (RegisterTU != null)
                {
                    return RegisterTU.Surname;
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    if (value == RegisterTU.Surname)
                        return;
    
                    RegisterTU.Surname = value;
                    OnPropertyChanged(nameof(Surname));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }
        public string AddressLine1
        {
            get
            {
                if (RegisterTU != null)
                {
                    return RegisterTU.AddressLine1;
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    if (value == RegisterTU.AddressLine1)
                        return;
    
                    RegisterTU.AddressLine1 = value;
                    OnPropertyChanged(nameof(AddressLine1));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }
        public string AddressLine2
        {
            get
            {
                if (RegisterTU != null)
                {
                    return RegisterTU.AddressLine2;
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    if (value == RegisterTU.AddressLine2)
                        return;
    
                    RegisterTU.AddressLine2 = value;
                    OnPropertyChanged(nameof(AddressLine2));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }
        public string AddressLine3
        {
            get
            {
                if (RegisterTU != null)
                {
                    return RegisterTU.AddressLine3;
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    if (value == RegisterTU.AddressLine3)
                        return;
    
                    RegisterTU.AddressLine3 = value;
                    OnPropertyChanged(nameof(AddressLine3));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }
        public string Town
        {
            get
            {
                if (RegisterTU != null)
                {
                    return RegisterTU.Town;
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    if (value == RegisterTU.Town)
                        return;
    
                    RegisterTU.Town = value;
                    OnPropertyChanged(nameof(Town));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }
        public string Postcode
        {
            get
            {
                if (RegisterTU != null)
                {
                    return RegisterTU.Postcode;
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    if (value == RegisterTU.Postcode)
                        return;
    
                    RegisterTU.Postcode = value;
                    OnPropertyChanged(nameof(Postcode));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public string EmailAddress
        {
            get
            {
                if (RegisterTU != null)
                {
                    return RegisterTU.EmailAddress;
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    if (value == RegisterTU.EmailAddress)
                        return;
    
                    RegisterTU.EmailAddress = value;
                    OnPropertyChanged(nameof(EmailAddress));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// The second entry of the contact value; registering compares it exactly with
        /// MobileNumber.
        /// </summary>
        public string ConfirmMobileNumber
        {
            get
            {
                if (RegisterTU != null)
                {
                    return RegisterTU.ConfirmMobileNumber;
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    if (value == RegisterTU.ConfirmMobileNumber)
                        return;
    
                    RegisterTU.ConfirmMobileNumber = value;
                    OnPropertyChanged(nameof(ConfirmMobileNumber));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// Both commands are created on first read and reused, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand ProcessCancelCommand =>
            _processCancelCommand ??
            (_processCancelCommand = new Command(HandleProcessCancel));
        public ICommand ProcessRegisterCommand =>
            _processRegisterCommand ??
            (_processRegisterCommand = new Command(HandleProcessRegister));

        /// <summary>
        /// Raised together with IsLoading, through the handler that the constructor attaches.
        /// </summary>
        public bool Enabled => !IsLoading;

        /// <summary>
        /// Both placeholders read the mobile-only flag taken from the salon: a mobile-only salon
        /// gets "Mobile number", and any other salon gets the wording that also offers an email
        /// address.
        /// </summary>
        public string MobileEntryPlaceholder => _isMobileOnly ? "Mobile number" : "Mobile number or Email address";
        public string ConfirmMobileEntryPlaceholder => _isMobileOnly ? "Confirm Mobile number" : "Confirm Mobile number or Email address";


        public RegisterTU RegisterTU
        {
            get => _registerTU;
            set
            {
                try
                {
                    // Assigning the same instance does nothing; a new instance raises RegisterTU
                    // along with Genders and Honorifics, which read their lists from it.
                    if (value == _registerTU)
                        return;
    
                    _registerTU = value;
                    OnPropertyChanged(nameof(RegisterTU));
                    OnPropertyChanged(nameof(Genders));
                    OnPropertyChanged(nameof(Honorifics));
                    OnPropertyChanged(nameof(RegisterTU));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public bool IsMobileOnly
        {
            get => _isMobileOnly;
            set
            {
                try
                {
                    if (value == _isMobileOnly)
                        return;
    
                    _isMobileOnly = value;
                    OnPropertyChanged(nameof(IsMobileOnly));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }
        /// <summary>
        /// The list comes from the current model, so it changes when the service's model replaces
        /// the empty one.
        /// </summary>
        public List<GenderTU> Genders => RegisterTU.Genders;

        public List<HonorificTU> Honorifics => RegisterTU.Honorifics;

        public GenderTU SelectedGender
        {
            get => RegisterTU.SelectedGender;
            set
            {
                // The selection is stored on the model itself, so it travels with the registration
                // request.
                if (value == _registerTU.SelectedGender)
                    return;

                _registerTU.SelectedGender = value;
                OnPropertyChanged(nameof(SelectedGender));
            }
        }

        public HonorificTU SelectedHonorific
        {
            get => RegisterTU.SelectedHonorific;
            set
            {
                if (value == _registerTU.SelectedHonorific)
                    return;

                _registerTU.SelectedHonorific = value;
                OnPropertyChanged(nameof(SelectedHonorific));
            }
        }


        /// <summary>
        /// Bound to the model's MobileNumber; depending on the salon, it may hold an email address
        /// instead.
        /// </summary>
        public string MobileNumberOrEmail
        {
            get
            {
                return RegisterTU.MobileNumber;
            }
            set
            {
                try
                {
                    if (value == RegisterTU.MobileNumber)
                        return;
    
                    RegisterTU.MobileNumber = value;
                    OnPropertyChanged(nameof(MobileNumberOrEmail));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        public bool IsLoggedIn
        {
            get => _isLoggedIn;
            set
            {
                try
                {
                    if (value == _isLoggedIn)
                        return;
    
                    _isLoggedIn = value;
                    OnPropertyChanged(nameof(IsLoggedIn));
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
                        return;
    
                    _salon = value;
                    // The salon's mobile-only flag is copied here. A null salon is still stored,
                    // but reading its flag then throws, and the catch logs it without raising
                    // Salon.
                    IsMobileOnly = Salon.EnableOnlineBookingMobileOnly;
                    OnPropertyChanged(nameof(Salon));
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
            }
        }

        /// <summary>
        /// The checks run in order: form validation, then the matching contact entries. Each check
        /// returns before IsLoading is set, so a rejected form never shows the loading state.
        /// </summary>
        async void HandleProcessRegister()
        {
            if (!ValidationHelper.IsFormValid(RegisterTU, Page))
            {
                return;
            }

            // string.Equals compares ordinally, so case and spacing count; "abc" against "ABC"
            // fails the match.
            if (!RegisterTU.MobileNumber.Equals(RegisterTU.ConfirmMobileNumber))
            {
                // The error text goes straight onto the RegisterPage's label; with any other page
                // type, a mismatch only stops the register without showing anything.
                if (Page is RegisterPage page)
                {
                    page.MobileNumberError.Text = "These two fields must match";
                    page.MobileNumberError.IsVisible = true;
                }
                return;
            }


            // Cleared on the main thread on every branch below.
            IsLoading = true;

            // The service call runs on the thread pool. Each outcome returns to the main thread
            // before it touches IsLoading, navigation or messaging, since those drive the UI.
            await Task.Run(async () =>
            {
                RegisterTU model = await App.ApiService.RegisterAsync(RegisterTU);

                if (model != null)
                {
                    // Success leaves the page by popping it; any other status is reported as a
                    // number that is already registered.
                    if (model.Status == RegisterTU.RegisterStatus.Success)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            IsLoading = false;

                            await ViewModelNavigation.NorraRiaPopAsync();
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            IsLoading = false;
                            // Subscribers to ProcessRegisterResult receive a two-string array: a
                            // title, then the message.
                            MessagingCenter.Send(this, "ProcessRegisterResult", new[]
                                {
                                    "Registration", "Your mobile number is already registered at this salon. Try requesting a new PIN and logging in."
                                });
                        });
                    }

                }
                else
                {
                    // A null reply is treated as the booking service being unreachable.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        IsLoading = false;
                        MessagingCenter.Send(this, "ProcessRegisterResult", new[]
                            {
                                "Registration",
                                "We are very sorry but we are unable to communicate with the booking service. Please contact the salon directly"
                            });
                    });
                }
            });
        }
        /// <summary>
        /// Cancel pops to the navigation root, whereas ReturnToMainPageCommand calls PopToMainPage.
        /// </summary>
        async void HandleProcessCancel()
        {
            await ViewModelNavigation.PopToRootAsync();
        }

        /// <summary>
        /// Async void: an exception thrown by the service call is caught here and leaves the empty
        /// model in place.
        /// </summary>
        async void GetRegistration()
        {
            // The loading state shows until the model is assigned or the service call fails.
            IsLoading = true;
            try
            {
                await Task.Run(async () =>
                {
                    // _salon was set by the constructor before this method started, so its
                    // CustomerId is available here.
                    RegisterTU model = await App.ApiService.ReadyUpRegisterAsync(_salon.CustomerId);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Assigning on the main thread raises RegisterTU, Genders and Honorifics for
                        // the bindings, before IsLoading clears.
                        this.RegisterTU = model;
                        IsLoading = false;
                    });

                    return true;
                });
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                IsLoading = false;
            }
        }
    }
}
