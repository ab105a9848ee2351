/*
 * Builds a salon summary screen whose text, commands and visibility all come from bindings on the
 * page's binding context: header labels, a booking-disabled message, a column of action buttons
 * that switch with IsLoggedIn, and an info panel with contact details and opening hours.
 * App.CustomSettings decides whether a background image appears and whether the logo is round or
 * square. On appearing, the page starts login on the view model, then stores the database's count
 * of unread notifications for the salon's customer in UnreadNotifications. If building the layout
 * throws, the exception text becomes the whole page.
 */
using System;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Classes.Controls;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Core.Converters;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.PageViewModels;
using NorraRia.Mobile.Views.Controls;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Pages
{
	[RegisterViewModel(typeof(SalonSummaryViewModel))]
	public class SalonSummaryPage : BasePage
	{
		/// <summary>
		/// A readonly field may only be assigned in the constructor. It is set only when
		/// BackgroundImageHeight is positive; otherwise it stays null and no image is added.
		/// </summary>
		private readonly Image backgroundImage = null;

		public SalonSummaryPage()
		{
			// Wrapping the whole layout build means a failure shows as text on the page instead of
			// leaving the page blank.
			try
			{
				// The page title and the header label both bind to SalonName, so they always show
				// the same name.
				this.SetBinding(TitleProperty, "SalonName");

				var headerSalonNameLabel = new NorraRiaLabel
				{
					HorizontalOptions = LayoutOptions.StartAndExpand,
					FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
					TextColor = ColourExtensions.TextColour
				};
				headerSalonNameLabel.SetBinding(Label.TextProperty, "SalonName");

				var townLabel = new NorraRiaLabel
				{
					HorizontalOptions = LayoutOptions.StartAndExpand,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					TextColor = ColourExtensions.TextColour
				};
				townLabel.SetBinding(Label.TextProperty, "Town");

				var activityIndicator = new NorraRiaActivityIndicator
				{
					HeightRequest = 60,
					WidthRequest = 60,
					BackgroundColor = Color.Pink,
					Color = ColourExtensions.ActivityIndicatorColor
				};
				// Both visibility and spinning follow IsLoading, so when loading ends the
				// indicator is hidden, not just stopped.
				activityIndicator.SetBinding(IsVisibleProperty, "IsLoading");
				activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");

				var makeBookingButton = new Button
				{
					FontFamily = FontExtensions.GetMontserratRegularFont(),
					BackgroundColor = ColourExtensions.Green,
					TextColor = Color.White,
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(0, 0, 0, 0),
					Padding = new Thickness(15, 5, 15, 5),
					Text = "Make Booking",
					WidthRequest = 200,
					HeightRequest = 50,
					CornerRadius = 5
				};
				// Make Booking, Your Bookings, Notifications and Logout are visible only while
				// IsLoggedIn is true. Login and Register use InverseBooleanConverter, so for any
				// boolean value exactly one of the two groups shows.
				makeBookingButton.SetBinding(Button.CommandProperty, "SelectServiceCategoryPageCommand");
				makeBookingButton.SetBinding(Button.IsVisibleProperty, "IsLoggedIn");
				var yourBookingsButton = new Button
				{
					FontFamily = FontExtensions.GetMontserratRegularFont(),
					BackgroundColor = Color.FromHex("#6bb74a"),
					TextColor = Color.White,
					Margin = new Thickness(0, 0, 0, 0),
					FontAttributes = FontAttributes.Bold,
					Padding = new Thickness(15, 5, 15, 5),
					Text = "Your Bookings",
					WidthRequest = 200,
					HeightRequest = 50,
					CornerRadius = 5
				};
				yourBookingsButton.SetBinding(Button.CommandProperty, "BookingsPageCommand");
				yourBookingsButton.SetBinding(Button.IsVisibleProperty, "IsLoggedIn");

				var notificationsButton = new Button
				{
					FontFamily = FontExtensions.GetMontserratRegularFont(),
					BackgroundColor = ColourExtensions.Green,
					TextColor = Color.White,
					Margin = new Thickness(0, 0, 0, 0),
					Padding = new Thickness(15, 5, 15, 5),
					FontAttributes = FontAttributes.Bold,
					WidthRequest = 200,
					HeightRequest = 50,
					CornerRadius = 5
				};
				notificationsButton.SetBinding(Button.CommandProperty, "ProcessNotificationsCommand");
				notificationsButton.SetBinding(Button.IsVisibleProperty, "IsLoggedIn");
				// Unlike the other buttons, this one has no fixed Text; its caption comes entirely
				// from NotificationButtonText.
				notificationsButton.SetBinding(Button.TextProperty, "NotificationButtonText");

				var logOutButton = new Button
				{
					FontFamily = FontExtensions.GetMontserratRegularFont(),
					BackgroundColor = ColourExtensions.Red,
					TextColor = Color.White,
					Margin = new Thickness(0, 0, 0, 0),
					Padding = new Thickness(15, 5, 15, 5),
					FontAttributes = FontAttributes.Bold,
					Text = "Logout",
					WidthRequest = 200,
					HeightRequest = 50,
					CornerRadius = 5
				};
				logOutButton.SetBinding(Button.CommandProperty, "ProcessLogoutCommand");
				logOutButton.SetBinding(Button.IsVisibleProperty, "IsLoggedIn");

				var loginButton = new Button
				{
					FontFamily = FontExtensions.GetMontserratRegularFont(),
					BackgroundColor = ColourExtensions.Red,
					TextColor = Color.White,
					Margin = new Thickness(0, 0, 0, 0),
					Padding = new Thickness(15, 5, 15, 5),
					FontAttributes = FontAttributes.Bold,
					Text = "Login",
					WidthRequest = 200,
					HeightRequest = 50,
					CornerRadius = 5
				};
				loginButton.SetBinding(Button.CommandProperty, "LoginPageCommand");
				// The converter flips IsLoggedIn, so Login shows only when the user is logged out.
				loginButton.SetBinding(Button.IsVisibleProperty, "IsLoggedIn", converter: new InverseBooleanConverter());

				var registerButton = new Button
				{
					FontFamily = FontExtensions.GetMontserratRegularFont(),
					BackgroundColor = ColourExtensions.Amber,
					FontAttributes = FontAttributes.Bold,
					TextColor = Color.White,
					Margin = new Thickness(0, 0, 0, 0),
					Padding = new Thickness(15, 5, 15, 5),
					Text = "Register",
					WidthRequest = 200,
					HeightRequest = 50,
					CornerRadius = 5
				};
				registerButton.SetBinding(Button.CommandProperty, "RegisterPageCommand");
				registerButton.SetBinding(Button.IsVisibleProperty, "IsLoggedIn", converter: new InverseBooleanConverter());

				var privacyButton = new Button
				{
					FontFamily = FontExtensions.GetMontserratRegularFont(),
					BackgroundColor = ColourExtensions.Green,
					FontAttributes = FontAttributes.Bold,
					TextColor = Color.White,
					Margin = new Thickness(0, 0, 0, 0),
					Padding = new Thickness(15, 5, 15, 5),
					Text = "Privacy Policy",
					WidthRequest = 200,
					HeightRequest = 50,
					CornerRadius = 5
				};
				// With no IsVisible binding, this button shows regardless of login state, provided
				// its parent stack is shown through ShowButtons.
				privacyButton.SetBinding(Button.CommandProperty, "PrivacyPolicyCommand");

				var onlineDisabledLabel = new NorraRiaLabel
				{
					HorizontalOptions = LayoutOptions.StartAndExpand,
					FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
					TextColor = ColourExtensions.TextColour
				};
				onlineDisabledLabel.SetBinding(Label.TextProperty, "OnlineBookingDisabledMessage");

				var disabledInformationStackLayout = new StackLayout
				{
					Padding = new Thickness(10, 10, 10, 10),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Children = { onlineDisabledLabel }
				};
				// ShowDisabledMessage and ShowButtons are separate flags, so the view model
				// chooses independently whether the message, the buttons, both or neither appear.
				disabledInformationStackLayout.SetBinding(IsVisibleProperty, "ShowDisabledMessage");

				var buttonsStackLayout = new StackLayout
				{
					Padding = new Thickness(10, 10, 10, 10),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Children = { makeBookingButton, yourBookingsButton, notificationsButton, logOutButton, loginButton, registerButton, privacyButton }
				};
				buttonsStackLayout.SetBinding(IsVisibleProperty, "ShowButtons");

				var centeredStackLayout = new StackLayout
				{
					Padding = new Thickness(10, 10, 10, 10),
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Children = { activityIndicator, disabledInformationStackLayout, buttonsStackLayout }
				};

				// Contact details, seven per-weekday opening values and the About text each reach
				// the panel through their own bindable property.
				var infoPanel = new InfoPanel();
				infoPanel.SetBinding(InfoPanel.PostcodeProperty, "Postcode");
				infoPanel.SetBinding(InfoPanel.SalonNumberProperty, "SalonNumber");
				infoPanel.SetBinding(InfoPanel.AddressProperty, "Address");
				infoPanel.SetBinding(InfoPanel.WebsiteProperty, "Website");
				infoPanel.SetBinding(InfoPanel.EmailAddressProperty, "EmailAddress");
				infoPanel.SetBinding(InfoPanel.SundayProperty, "SundayOpening");
				infoPanel.SetBinding(InfoPanel.MondayProperty, "MondayOpening");
				infoPanel.SetBinding(InfoPanel.TuesdayProperty, "TuesdayOpening");
				infoPanel.SetBinding(InfoPanel.WednesdayProperty, "WednesdayOpening");
				infoPanel.SetBinding(InfoPanel.ThursdayProperty, "ThursdayOpening");
				infoPanel.SetBinding(InfoPanel.FridayProperty, "FridayOpening");
				infoPanel.SetBinding(InfoPanel.SaturdayProperty, "SaturdayOpening");
				infoPanel.SetBinding(InfoPanel.AboutTextProperty, "About");

				// A height of zero or less turns the background image off entirely. A positive
				// height enables it, and HasFixedBackgroundImageHeight later decides whether that
				// height is also requested.
				if (App.CustomSettings.BackgroundImageHeight > 0)
				{
					backgroundImage = new Image
					{
						Source = "background.png",
						Aspect = Aspect.AspectFill,
						Margin = 0
					};
				}

				Image logo;

				// Both branches set the same position, size, margin and source; only the control
				// type differs. CircleImage derives from Image, so either one fits the logo
				// variable.
				if (App.CustomSettings.RoundLogo)
				{
					logo = new ImageCircle.Forms.Plugin.Abstractions.CircleImage
					{
						HorizontalOptions = App.CustomSettings.IconPosition,
						VerticalOptions = App.CustomSettings.IconPosition,
						WidthRequest = App.CustomSettings.IconSize,
						HeightRequest = App.CustomSettings.IconSize,
						Margin = App.CustomSettings.IconMargin,
						Source = "logo.png"
					};
				}
				else
				{
					logo = new Image
					{
						HorizontalOptions = App.CustomSettings.IconPosition,
						VerticalOptions = App.CustomSettings.IconPosition,
						WidthRequest = App.CustomSettings.IconSize,
						HeightRequest = App.CustomSettings.IconSize,
						Margin = App.CustomSettings.IconMargin,
						Source = "logo.png"
					};
				}

				// The outer stack holds the logo, then an inner stack with 20-unit side margins
				// containing the header, the message, the buttons and the info panel, with
				// Separator views between sections.
				var stackLayout = new StackLayout
				{
					Margin = new Thickness(0, 0, 0, 20),
					Children = {
						logo,

						new StackLayout
						{
							Margin = new Thickness(20, 0, 20, 0),
							Children = {
								headerSalonNameLabel,
								townLabel,
								new Separator(),
								disabledInformationStackLayout,
								buttonsStackLayout,
								new Separator(),
								new Label { Text = "About our salon", HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = ColourExtensions.TextColour },
								infoPanel
							}
						}
					}
				};
				// Inserting at index 0 places the background image above the logo at the top of
				// the scrolling content.
				if (backgroundImage != null)
				{
					stackLayout.Children.Insert(0, backgroundImage);
					// Without this flag, the image sizes itself under AspectFill with no
					// HeightRequest. For example, BackgroundImageHeight 200 with the flag set
					// requests an image 200 units tall.
					if (App.CustomSettings.HasFixedBackgroundImageHeight)
					{
						backgroundImage.HeightRequest = App.CustomSettings.BackgroundImageHeight;
					}
				}

				// The ScrollView lets the whole stack scroll when the buttons and info panel run
				// past the screen height.
				var pageFrame = new Frame { HasShadow = false, BackgroundColor = ColourExtensions.Background, Padding = new Thickness(0, 0, 0, 0), Content = new ScrollView { Content = stackLayout } };
				Content = pageFrame;
			}
			catch (Exception ex)
			{
				// The full exception, including its stack trace, appears as red text so a layout
				// failure is visible on the device.
				Content = new Label{TextColor = Color.Red, Text = ex.ToString()};
			}
		}

		/// <summary>
		/// The as cast gives null when the binding context is unset or of another type.
		/// </summary>
		SalonSummaryViewModel ViewModel => BindingContext as SalonSummaryViewModel;
		/// <summary>
		/// Declared async void to match the overridden void method, so the code that calls
		/// OnAppearing cannot wait for the notification count.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			ViewModel.LoginAsync();

			// Awaited, so the UI thread is free until the database answers. ViewModel and its
			// Salon must already be set, or this throws.
			ViewModel.UnreadNotifications = await App.Database.CountNotReadNotificationsAsync(ViewModel.Salon.CustomerId);
		}

		protected override void OnDisappearing()
		{
		}
	}
}
