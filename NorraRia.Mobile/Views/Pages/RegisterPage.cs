/*
 * Builds a registration form in code: two pickers and a column of text entries, each bound by
 * property name to a RegisterPageViewModel, plus Register and Cancel buttons bound to its
 * commands. The constructor creates every control, wires its bindings and places them in a
 * scrolling stack. It never touches the view model instance, so it runs before BindingContext is
 * set. While the page is on screen, it picks the keyboard for the mobile fields from the view
 * model and listens for a registration result message, which it shows as an alert. It stops
 * listening when the page disappears.
 */
using System;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Core.Converters;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.PageViewModels;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Pages
{
    /// <summary>
    /// The page reaches its view model only through BindingContext, so every string-named binding
    /// below resolves against whatever object is there. A renamed property on RegisterPageViewModel
    /// is caught at compile time because nameof tracks it, but the literal display paths GenderName
    /// and HonorificName are not.
    /// </summary>
    [RegisterViewModel(typeof(RegisterPageViewModel))]
    public class RegisterPage : BasePage
    {
        #region UI Elements

        /// <summary>
        /// Get-only properties assigned once in the constructor, so other code can reach the
        /// controls, for example to show an error label, but cannot replace them.
        /// </summary>
        public Picker Gender { get; }
        public Picker Honorific { get; }
        public Entry MobileNumber { get; }
        public Label MobileNumberError { get; }
        public Entry ConfirmMobileNumber { get; }
        public Entry Forename { get; }
        public Label ForenameError { get; }
        public Entry Surname { get; }
        public Label SurnameError { get; }
        public Entry AddressLine1 { get; }
        public Entry AddressLine2 { get; }
        public Entry AddressLine3 { get; }
        public Entry Town { get; }
        public Entry Postcode { get; }
        public Entry EmailAddress { get; }

        /// <summary>
        /// The buttons keep their underscore names as public properties, so renaming them changes
        /// the page's public surface.
        /// </summary>
        public Button _registerBtn { get; }
        public Button _cancelBtn { get; }

        #endregion

        /// <summary>
        /// Every input follows one pattern: fixed styling in the initializer, then Text or
        /// selection bound to a view-model property, and IsEnabled bound to IsLoading through
        /// InverseBooleanConverter, so all inputs grey out while IsLoading is true. Construction
        /// order does not decide screen order; the Children list in the layout does.
        /// </summary>
        public RegisterPage()
        {
            this.Title = "Register";

            Gender = new Picker
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                Title = "Gender",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Picker)),
                TextColor = ColourExtensions.TextColour

            };

            // The picker lists Genders and writes the chosen item back to SelectedGender, since
            // Picker.SelectedItem binds two-way by default.
            Gender.SetBinding(Picker.ItemsSourceProperty, nameof(RegisterPageViewModel.Genders));
            Gender.SetBinding(Picker.SelectedItemProperty, nameof(RegisterPageViewModel.SelectedGender));
            // ItemDisplayBinding is evaluated against each item in Genders, not against the view
            // model, so each item needs a GenderName property.
            Gender.ItemDisplayBinding = new Binding("GenderName");
            // Entry.IsEnabledProperty is the VisualElement property reached through Entry, so it
            // applies to this Picker too. The converter flips IsLoading, so true while loading
            // means disabled.
            Gender.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());

            Honorific = new Picker
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                Title = "Honorific",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Picker)),
                TextColor = ColourExtensions.TextColour

            };

            // Same pattern as Gender: items come from Honorifics, the choice goes to
            // SelectedHonorific, and each item's HonorificName is the shown text.
            Honorific.SetBinding(Picker.ItemsSourceProperty, nameof(RegisterPageViewModel.Honorifics));
            Honorific.SetBinding(Picker.SelectedItemProperty, nameof(RegisterPageViewModel.SelectedHonorific));

            Honorific.ItemDisplayBinding = new Binding("HonorificName");
            Honorific.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());

            // Has no fixed placeholder; both placeholder and text come from the view model. The
            // text binds to MobileNumberOrEmail, so this one entry holds either a mobile number or
            // an email depending on the mode, and OnAppearing picks its keyboard to match.
            MobileNumber = new Entry
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = ColourExtensions.TextColour

            };

            // Error labels start hidden and have no bindings, so their text and visibility change
            // only when set directly through the public properties.
            MobileNumberError = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.Red,
                IsVisible = false
            };

            MobileNumber.SetBinding(Entry.PlaceholderProperty, nameof(RegisterPageViewModel.MobileEntryPlaceholder));
            MobileNumber.SetBinding(Entry.TextProperty, nameof(RegisterPageViewModel.MobileNumberOrEmail));
            MobileNumber.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());

            Forename = new Entry
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = ColourExtensions.TextColour,
                Placeholder = "Forename"
            };

            Forename.SetBinding(Entry.TextProperty, nameof(RegisterPageViewModel.Forename));
            Forename.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());

            ForenameError = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.Red,
                IsVisible = false
            };

            Surname = new Entry
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = ColourExtensions.TextColour,
                Placeholder = "Surname"
            };

            Surname.SetBinding(Entry.TextProperty, nameof(RegisterPageViewModel.Surname));
            Surname.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());

            SurnameError = new Label
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.Red,
                IsVisible = false
            };

            AddressLine1 = new Entry
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = ColourExtensions.TextColour,
                Placeholder = "Address"
            };

            AddressLine1.SetBinding(Entry.TextProperty, nameof(RegisterPageViewModel.AddressLine1));
            AddressLine1.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());

            // The second and third address lines have no placeholder, so they show as blank
            // entries under AddressLine1.
            AddressLine2 = new Entry
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = ColourExtensions.TextColour
            };

            AddressLine2.SetBinding(Entry.TextProperty, nameof(RegisterPageViewModel.AddressLine2));
            AddressLine2.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());

            AddressLine3 = new Entry
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = ColourExtensions.TextColour
            };

            AddressLine3.SetBinding(Entry.TextProperty, nameof(RegisterPageViewModel.AddressLine3));
            AddressLine3.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());

            Town = new Entry
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = ColourExtensions.TextColour,
                Placeholder = "Town"
            };

            Town.SetBinding(Entry.TextProperty, nameof(RegisterPageViewModel.Town));
            Town.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());

            Postcode = new Entry
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = ColourExtensions.TextColour,
                Placeholder = "Postcode"
            };

            Postcode.SetBinding(Entry.TextProperty, nameof(RegisterPageViewModel.Postcode));
            Postcode.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());

            EmailAddress = new Entry
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = ColourExtensions.TextColour,
                Placeholder = "Email Address"
            };

            EmailAddress.SetBinding(Entry.TextProperty, nameof(RegisterPageViewModel.EmailAddress));
            EmailAddress.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());

            // Built after the other entries but shown right after MobileNumberError, because the
            // layout list sets the order. Its placeholder is bound like MobileNumber's, so it
            // follows the same mode.
            ConfirmMobileNumber = new Entry
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                TextColor = ColourExtensions.TextColour

            };

            ConfirmMobileNumber.SetBinding(Entry.TextProperty, nameof(RegisterPageViewModel.ConfirmMobileNumber));
            ConfirmMobileNumber.SetBinding(Entry.IsEnabledProperty, nameof(RegisterPageViewModel.IsLoading), converter: new InverseBooleanConverter());
            ConfirmMobileNumber.SetBinding(Entry.PlaceholderProperty, nameof(RegisterPageViewModel.ConfirmMobileEntryPlaceholder));


            _registerBtn = new Button
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                BackgroundColor = ColourExtensions.Green,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(15, 5, 15, 5),
                Text = "Register",
                WidthRequest = 200,
                HeightRequest = 50,
                CornerRadius = 5,
                TextColor = Color.White
            };

            // nameof yields only the final identifier, ProcessRegisterCommand, at compile time.
            // The ViewModel property is not read here, so it may still be null during
            // construction.
            _registerBtn.SetBinding(Button.CommandProperty, nameof(ViewModel.ProcessRegisterCommand));

            _cancelBtn = new Button
            {
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                BackgroundColor = ColourExtensions.Red,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(15, 5, 15, 5),
                Text = "Cancel",
                WidthRequest = 200,
                HeightRequest = 50,
                CornerRadius = 5,
                TextColor = Color.White
            };

            // Neither button binds IsEnabled to IsLoading the way the inputs do. Whether they
            // respond while loading depends on the bound commands' CanExecute.
            _cancelBtn.SetBinding(Button.CommandProperty, nameof(ViewModel.ProcessCancelCommand));
            #region Page layout

            // The outer frame wraps a ScrollView so the long form can scroll on small screens. Its
            // 20-unit bottom margin and the stack's 20-unit left, top and right margins set the
            // gap around the form.
            var frame = new Frame
            {
                BackgroundColor = ColourExtensions.Background,
                HasShadow = false,
                Padding = new Thickness(0, 0, 0, 0),
                Margin = new Thickness(0, 0, 0, 20),
                Content = new ScrollView
                {
                    Content = new StackLayout
                    {
                        Margin = new Thickness(20, 20, 20, 0),
                        Children =
                        {
                            new Frame
                            {
                                // This white rounded frame holds only the instruction label,
                                // inside its own ScrollView nested within the outer one.
                                CornerRadius = 5f,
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
                                                Text = "Please enter your details and click Register, you will be sent your PIN shortly afterwards.",
                                                FontFamily = FontExtensions.GetMontserratRegularFont(),
                                                HorizontalOptions = LayoutOptions.StartAndExpand,
                                                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                                                TextColor = ColourExtensions.TextColour

                                            }
                                        }
                                    }
                                }
                            },
                            Gender,
                            Honorific,
                            Forename,
                            ForenameError,
                            Surname,
                            SurnameError,
                            AddressLine1,
                            AddressLine2,
                            AddressLine3,
                            Town,
                            Postcode,
                            MobileNumber,
                            MobileNumberError,
                            ConfirmMobileNumber,
                            EmailAddress,
                            _registerBtn,
                            _cancelBtn
                        }
                    }
                }
            };

            #endregion

            // Assigning the frame as Content is what puts the controls on screen. A control built
            // above but left out of Children would never show.
            this.Content = frame;
        }

        /// <summary>
        /// The as cast returns null when BindingContext is unset or of another type. OnAppearing
        /// dereferences the result, so the context must be a RegisterPageViewModel by then, or a
        /// NullReferenceException is thrown.
        /// </summary>
        private RegisterPageViewModel ViewModel => BindingContext as RegisterPageViewModel;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // IsMobileOnly is read once per appearance. When it is true, both mobile entries get a
            // numeric keyboard; otherwise they get a text keyboard so an email address can be
            // typed. A change to IsMobileOnly while the page is showing takes effect only on the
            // next appearance.
            MobileNumber.Keyboard = ViewModel.IsMobileOnly ? Keyboard.Numeric : Keyboard.Text;
            ConfirmMobileNumber.Keyboard = ViewModel.IsMobileOnly ? Keyboard.Numeric : Keyboard.Text;

            // The subscription is keyed on this page instance and the message name; values[0] is
            // shown as the alert title and values[1] as its message, so the sender must publish at
            // least two strings. It lasts while the page is shown, so a page that has gone shows
            // no alert.
            MessagingCenter.Subscribe<RegisterPageViewModel, string[]>(this, "ProcessRegisterResult", (sender, values) =>{ DisplayAlert(values[0], values[1], "Ok"); });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Removes the handler added in OnAppearing, so repeated appear and disappear cycles
            // leave at most one handler per page. The type arguments and message name must match
            // the Subscribe call exactly, or this call removes nothing.
            MessagingCenter.Unsubscribe<RegisterPageViewModel, string[]>(this, "ProcessRegisterResult");
        }
    }
}
