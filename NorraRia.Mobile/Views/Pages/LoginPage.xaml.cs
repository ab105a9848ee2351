/*
 * Builds the login form in code and binds it to LoginViewModel. It has an entry for a mobile
 * number or email, a PIN entry, a login button and a PIN reminder button, each bound to a view
 * model property or command. The view model reports the outcome of login or a reminder through
 * MessagingCenter as a two-item string array, which the page shows as an alert. Each time the page
 * appears, it picks the first entry's keyboard from the view model's IsMobileOnly flag.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.PageViewModels;

namespace NorraRia.Mobile.Views.Pages
{
	[RegisterViewModel(typeof(LoginViewModel))]
    public class LoginPage : BasePage
    {
        public LoginPage()
        {
            Title = "Login";

            // Font, size and colour match the PIN entry. The placeholder comes from the view
            // model, so it can prompt for a number or an email.
            _mobileNumber = new Entry
            {
	            FontFamily = FontExtensions.GetMontserratRegularFont(),
	            HorizontalOptions = LayoutOptions.FillAndExpand,
	            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
	            TextColor = ColourExtensions.TextColour
            };
	        _mobileNumber.SetBinding(Entry.PlaceholderProperty, "MobileEntryPlaceholder");
	        // Holds either a mobile number or an email, depending on IsMobileOnly.
	        _mobileNumber.SetBinding(Entry.TextProperty, "MobileNumberOrEmail");
	        // The view model can disable this entry, for example during processing, through this
	        // flag.
	        _mobileNumber.SetBinding(IsEnabledProperty, "MobileNumberOrEmailIsEnabled");	        

	        _pin = new Entry
	        {
		        FontFamily = FontExtensions.GetMontserratRegularFont(),
		        HorizontalOptions = LayoutOptions.FillAndExpand,
		        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
		        TextColor = ColourExtensions.TextColour,
		        Placeholder = "Please enter your PIN",
		        Keyboard = Keyboard.Numeric
	        };
	        _pin.SetBinding(Entry.TextProperty, "Pin");
	        _pin.SetBinding(IsEnabledProperty, "PinIsEnabled");

	        _loginBtn = new Button
	        {
		        FontFamily = FontExtensions.GetMontserratRegularFont(),
		        BackgroundColor = ColourExtensions.Green,
		        TextColor = Color.White,
		        FontAttributes = FontAttributes.Bold,
		        Margin = new Thickness(0,0,0,0),
		        Padding = new Thickness(15, 5, 15, 5),
		        Text = "Login",
		        WidthRequest = 200,
		        HeightRequest = 50,
		        CornerRadius = 5
	        };	        
	        _loginBtn.SetBinding(Button.CommandProperty, "ProcessLoginCommand");
	        // Enablement is left to LoginButtonEnabled, so the view model decides when a login may
	        // be submitted.
	        _loginBtn.SetBinding(IsEnabledProperty, "LoginButtonEnabled");

	        _registerBtn = new Button
	        {
		        FontFamily = FontExtensions.GetMontserratRegularFont(),
		        BackgroundColor = ColourExtensions.Red,
		        TextColor = Color.White,
		        FontAttributes = FontAttributes.Bold,
		        Margin = new Thickness(0,0,0,0),
		        Padding = new Thickness(15, 5, 15, 5),
		        Text = "I've forgotten my PIN/Send me my PIN",
		        WidthRequest = 200,
		        HeightRequest = 50,
		        CornerRadius = 5
	        };
	        // Despite its field name, this button runs the PIN reminder command. Its label covers
	        // both a forgotten PIN and a first-time request.
	        _registerBtn.SetBinding(Button.CommandProperty, "ProcessPinReminderCommand");
	        _registerBtn.SetBinding(IsEnabledProperty, "RegisterButtonEnabled");	        

	        // An outer ScrollView keeps the entries and buttons reachable on short screens or when
	        // the keyboard is open.
	        var frame = new Frame
	        {
		        BackgroundColor = ColourExtensions.Background,
		        Margin = new Thickness(0, 0, 0, 20),
		        HasShadow = false,
		        Padding = new Thickness(0, 0, 0, 0),
		        Content = new ScrollView
		        {
		            Content = new StackLayout
		            {
		                Margin = new Thickness(20, 20, 20, 0),
                        Children =
                        {                            
                            new Frame
                            {
                                // A white rounded card that holds only the instruction text, above
                                // the form controls.
                                CornerRadius = 5,
                                BackgroundColor = Color.White,
                                HasShadow = false,
                                Padding = new Thickness(15, 20, 20, 20),
                                Content = new ScrollView
                                {
                                    Content = new StackLayout
                                    {
                                        Children =
                                        {
                                            new Label
                                            {
                                                FontFamily = FontExtensions.GetMontserratRegularFont(),
                                                HorizontalOptions = LayoutOptions.StartAndExpand,                                                    
                                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                                TextColor = ColourExtensions.TextColour,                                                                                                       
                                                Text = "Please enter your details and click Login. If you have never received a PIN or have forgotten your PIN, use the reminder button"
                                            }
                                        }
                                    }
                                }
                            },
				            _mobileNumber,
                            _pin,
                            _loginBtn,                            
                            _registerBtn
                        }
                    }
                }
            };

            Content = frame;      
            
            // Only messages whose sender is typed LoginViewModel reach this handler. values[0] is
            // the alert title and values[1] its body, so an array with fewer than two items throws
            // IndexOutOfRangeException.
            MessagingCenter.Subscribe<LoginViewModel, string[]>(this, "ProcessLoginResult", (sender, values) => { DisplayAlert(values[0], values[1], "Ok"); });
            // Uses the same array layout as the login result, on its own message key.
            MessagingCenter.Subscribe<LoginViewModel, string[]>(this, "ProcessPinReminderResult", (sender, values) => { DisplayAlert(values[0], values[1], "Ok"); });
        }

	    /// <summary>
	    /// These are declared after the constructor, but C# still lets the constructor assign them;
	    /// each is set exactly once there.
	    /// </summary>
	    private Entry _mobileNumber { get; set; }
	    private Entry _pin { get; set; }
	    private Button _loginBtn { get; set; }
	    private Button _registerBtn { get; set; }	    

        /// <summary>
        /// Null when BindingContext is not a LoginViewModel.
        /// </summary>
        private LoginViewModel ViewModel => BindingContext as LoginViewModel;

	    protected override void OnAppearing()
	    {
		    base.OnAppearing();	 		    
		    // Needs the binding context to be a LoginViewModel before the page appears, or
		    // ViewModel is null and this line throws. It runs on every appearance, so a change to
		    // IsMobileOnly shows the next time the page is displayed.
		    _mobileNumber.Keyboard = ViewModel.IsMobileOnly ? Keyboard.Numeric : Keyboard.Text;
	    }
    }
}
