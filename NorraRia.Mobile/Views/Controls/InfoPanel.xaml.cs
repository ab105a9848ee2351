/*
 * Builds a white card with an about text block, four tappable contact rows and a seven-row
 * opening-times grid, and on a tap hands a tel, mailto or http URI to the platform launcher. Each
 * bindable property has a static change handler that either stores the new string in a private
 * field, which a tap handler reads later, or writes it straight into a label. A null value becomes
 * the text "TO BE ENTERED", except for the about text and the website, where null hides the
 * matching view instead. The constructor creates all child views, their bindings to the binding
 * context and the tap handlers, so the panel comes alive once a binding context is assigned.
 */
using System;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
    /// <summary>
    /// A ContentView whose whole visual tree is built in code in the constructor; the bindable
    /// properties are its inputs, and the private string fields keep the last values the tap
    /// handlers need.
    /// </summary>
    public class InfoPanel : ContentView
    {
        /// <summary>
        /// Each property below defaults to an empty string in TwoWay mode and has no validation
        /// callback (the null argument); its change callback runs only when the value really
        /// changes, so the default "" never reaches the handler and a backing field stays null
        /// until a first different value arrives.
        /// </summary>
        public static readonly BindableProperty SalonNumberProperty =
            BindableProperty.Create("_salonNumber", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                SalonNumberPropertyChanged);

        public static readonly BindableProperty AboutTextProperty =
            BindableProperty.Create("_aboutText", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                AboutTextPropertyChanged);

        public static readonly BindableProperty EmailAddressProperty =
            BindableProperty.Create("_emailAddress", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                EmailAddressPropertyChanged);

        public static readonly BindableProperty WebsiteProperty =
            BindableProperty.Create("_website", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                WebsitePropertyChanged);

        public static readonly BindableProperty AddressProperty =
            BindableProperty.Create("_address", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                AddressPropertyChanged);

        public static readonly BindableProperty PostcodeProperty =
            BindableProperty.Create("_postcode", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                PostcodePropertyChanged);

        /// <summary>
        /// The seven day properties are registered under names that match the public fields below,
        /// and the constructor binds each one to the same-named path on the binding context.
        /// </summary>
        public static readonly BindableProperty SundayProperty =
            BindableProperty.Create("SundayOpeningTimes", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                SundayPropertyChanged);

        public static readonly BindableProperty MondayProperty =
            BindableProperty.Create("MondayOpeningTimes", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                MondayPropertyChanged);

        public static readonly BindableProperty TuesdayProperty =
            BindableProperty.Create("TuesdayOpeningTimes", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                TuesdayPropertyChanged);

        public static readonly BindableProperty WednesdayProperty =
            BindableProperty.Create("WednesdayOpeningTimes", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                WednesdayPropertyChanged);

        public static readonly BindableProperty ThursdayProperty =
            BindableProperty.Create("ThursdayOpeningTimes", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                ThursdayPropertyChanged);

        public static readonly BindableProperty FridayProperty =
            BindableProperty.Create("FridayOpeningTimes", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                FridayPropertyChanged);

        public static readonly BindableProperty SaturdayProperty =
            BindableProperty.Create("SaturdayOpeningTimes", typeof(string), typeof(InfoPanel), "",
                BindingMode.TwoWay, null,
                SaturdayPropertyChanged);

        /// <summary>
        /// Views are kept in fields because the static change handlers reach them through the
        /// bindable instance to set their text or visibility.
        /// </summary>
        private readonly Label _aboutLabel;
        private readonly InfoPaneltem _callUsItem;
        private readonly InfoPaneltem _emailUsItem;
        private readonly InfoPaneltem _findUsItem;
        private readonly Label _fridayHours;
        private readonly Label _mondayHours;
        private readonly Label _saturdayHours;
        private readonly Label _sundayHours;
        private readonly Label _thursdayHours;
        private readonly Label _tuesdayHours;
        private readonly InfoPaneltem _websiteItem;
        private readonly Label _wednesdayHours;
        /// <summary>
        /// Last values received by the contact handlers; the tap handlers build their URIs from
        /// these, so a tap uses whatever value arrived most recently, or null if none has.
        /// </summary>
        private string _aboutText;
        private string _address;
        private string _emailAddress;
        private string _postcode;
        private string _salonNumber;
        private string _website;
        /// <summary>
        /// These plain fields match the binding paths of the panel's day properties.
        /// </summary>
        public string FridayOpeningTimes;
        public string MondayOpeningTimes;
        public string SaturdayOpeningTimes;
        public string SundayOpeningTimes;
        public string ThursdayOpeningTimes;
        public string TuesdayOpeningTimes;
        public string WednesdayOpeningTimes;

        /// <summary>
        /// Build order: the four contact items, then the opening-times grid with a heading and an
        /// hours label per day, then the about label, and last the frame that stacks them all;
        /// Content is assigned only at the end, once the tree is complete.
        /// </summary>
        public InfoPanel()
        {
            // Each contact item gets an icon glyph, a caption and a flag, and stretches to full
            // width; its title text is bound to a path on the panel's binding context, not to the
            // panel's own bindable properties.
            _callUsItem = new InfoPaneltem("\uF879", "Call us", true)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            //bind tag
            _callUsItem.SetBinding(InfoPaneltem.TitleTextProperty, "SalonNumber");

            //tapped
            var callUsTapGestureRecogniser = new TapGestureRecognizer();
            // A tap fades the item and then launches the dialer URI built from _salonNumber.
            callUsTapGestureRecogniser.Tapped += CallUsOnTapGestureRecognizerTapped;
            _callUsItem.GestureRecognizers.Add(callUsTapGestureRecogniser);

            // Find us shows the bound Address path as its title, but its tap builds the map query
            // from _postcode, not from _address.
            _findUsItem = new InfoPaneltem("\uF3C5", "Find us", true)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            //bind tag
            _findUsItem.SetBinding(InfoPaneltem.TitleTextProperty, "Address");

            //tapped
            var findUsTapGestureRecogniser = new TapGestureRecognizer();
            findUsTapGestureRecogniser.Tapped += FindUsOnTapGestureRecognizerTapped;
            _findUsItem.GestureRecognizers.Add(findUsTapGestureRecogniser);

            // Email us shows the bound EmailAddress path; its tap builds a mailto URI from
            // _emailAddress.
            _emailUsItem = new InfoPaneltem("\uF0E0", "Email us", true)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            //bind tag
            _emailUsItem.SetBinding(InfoPaneltem.TitleTextProperty, "EmailAddress");

            //tapped
            var emailUsTapGestureRecogniser = new TapGestureRecognizer();
            emailUsTapGestureRecogniser.Tapped += EmailUsOnTapGestureRecognizerTapped;
            _emailUsItem.GestureRecognizers.Add(emailUsTapGestureRecogniser);

            // View us is the only contact item whose visibility is also bound, so it can drop out
            // of the stack when there is no website.
            _websiteItem = new InfoPaneltem("\uF0AC", "View us", true)
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            //bind tag
            _websiteItem.SetBinding(InfoPaneltem.TitleTextProperty, "Website");
            // Visibility comes from a HasWebSite path on the binding context;
            // WebsitePropertyChanged can also hide the item directly when it receives null.
            _websiteItem.SetBinding(IsVisibleProperty, "HasWebSite");

            //tapped
            var websiteTapGestureRecogniser = new TapGestureRecognizer();
            websiteTapGestureRecogniser.Tapped += WebsiteOnTapGestureRecognizerTapped;
            _websiteItem.GestureRecognizers.Add(websiteTapGestureRecogniser);

            //open times
            var openingTimesGrid = new Grid
            {
                ColumnSpacing = 5,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition {Width = GridLength.Star}
                },
                RowDefinitions =
                {
                    new RowDefinition {Height = new GridLength(10, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(10, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(10, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(10, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(10, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(10, GridUnitType.Auto)},
                    new RowDefinition {Height = new GridLength(10, GridUnitType.Auto)}
                }
            };

            // Each day adds a heading in column 0 and an hours label in column 1 of the same row,
            // Sunday in row 0 through Saturday in row 6; the start and end alignments push the
            // name and the hours to opposite edges of their two equal star-sized halves.
            var sundayHeading = new Label
            {
                Text = "Sunday",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };

            // Keep each hours label created before its day's SetBinding call, since that day's
            // change handler writes straight into this field.
            _sundayHours = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };
            // Every day's property is bound the same way on the panel, taking the same-named path
            // from the panel's binding context; its change handler fills the hours label.
            this.SetBinding(SundayProperty, "SundayOpeningTimes");

            // Children.Add(view, column, row): the left column holds the day name, the right
            // column the hours.
            openingTimesGrid.Children.Add(sundayHeading, 0, 0);
            openingTimesGrid.Children.Add(_sundayHours, 1, 0);

            var mondayHeading = new Label
            {
                Text = "Monday",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };

            _mondayHours = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };
            // SetBinding without a mode takes the property's default TwoWay mode, as it does for
            // every day.
            this.SetBinding(MondayProperty, "MondayOpeningTimes");
            openingTimesGrid.Children.Add(mondayHeading, 0, 1);
            openingTimesGrid.Children.Add(_mondayHours, 1, 1);

            var tuesdayHeading = new Label
            {
                Text = "Tuesday",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };

            _tuesdayHours = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };
            this.SetBinding(TuesdayProperty, "TuesdayOpeningTimes");

            openingTimesGrid.Children.Add(tuesdayHeading, 0, 2);
            openingTimesGrid.Children.Add(_tuesdayHours, 1, 2);

            var wednesdayHeading = new Label
            {
                Text = "Wednesday",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };

            _wednesdayHours = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };
            this.SetBinding(WednesdayProperty, "WednesdayOpeningTimes");

            openingTimesGrid.Children.Add(wednesdayHeading, 0, 3);
            openingTimesGrid.Children.Add(_wednesdayHours, 1, 3);

            var thursdayHeading = new Label
            {
                Text = "Thursday",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };

            _thursdayHours = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };
            this.SetBinding(ThursdayProperty, "ThursdayOpeningTimes");

            openingTimesGrid.Children.Add(thursdayHeading, 0, 4);
            openingTimesGrid.Children.Add(_thursdayHours, 1, 4);

            var fridayHeading = new Label
            {
                Text = "Friday",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };

            _fridayHours = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };
            this.SetBinding(FridayProperty, "FridayOpeningTimes");

            openingTimesGrid.Children.Add(fridayHeading, 0, 5);
            openingTimesGrid.Children.Add(_fridayHours, 1, 5);

            var saturdayHeading = new Label
            {
                Text = "Saturday",
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };

            _saturdayHours = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.OpeningHoursColour
            };
            this.SetBinding(SaturdayProperty, "SaturdayOpeningTimes");

            openingTimesGrid.Children.Add(saturdayHeading, 0, 6);
            openingTimesGrid.Children.Add(_saturdayHours, 1, 6);

            // The about label is the first child of the stack; its text is set by
            // AboutTextPropertyChanged, not by a direct Text binding.
            _aboutLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                FontFamily = FontExtensions.GetMontserratRegularFont(),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColourExtensions.TextColour
            };

            // Binds the about property to a path named _aboutText on the binding context; each new
            // value from that path runs AboutTextPropertyChanged, which fills the label.
            this.SetBinding(AboutTextProperty, "_aboutText");
            // Visibility follows a HasAbout path on the binding context; AboutTextPropertyChanged
            // also hides the label directly when it gets null.
            _aboutLabel.SetBinding(IsVisibleProperty, "HasAbout");

            // Thickness takes left, top, right and bottom, so the frame pads 15 on the left and 20
            // on the other sides; the stack's child order is the top-to-bottom order on screen:
            // about text, separator, the four contact items, the "Opening times" caption, then the
            // grid.
            var frame = new Frame
            {
                CornerRadius = 5,
                BackgroundColor = Color.White,
                HasShadow = false,
                Padding = new Thickness(15, 20, 20, 20),
                Content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        _aboutLabel,
                        new Separator(),
                        _callUsItem,
                        _findUsItem,
                        _emailUsItem,
                        _websiteItem,
                        new Label
                        {
                            Text = "Opening times", HorizontalOptions = LayoutOptions.StartAndExpand,
                            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                            TextColor = ColourExtensions.TextColour
                        },
                        openingTimesGrid
                    }
                }
            };

            // Assigning Content puts the frame, and with it every child built above, into the
            // panel.
            Content = frame;
        }

        /// <summary>
        /// Tells whether _aboutText holds real text: false for null or empty, and false when it
        /// equals "TO BE ENTERED" in any letter case, so "To Be Entered" gives false and "Open
        /// late" gives true.
        /// </summary>
        public bool HasAbout
        {
            get
            {
                if (string.IsNullOrEmpty(_aboutText)) return false;

                if (_aboutText.Equals("TO BE ENTERED", StringComparison.InvariantCultureIgnoreCase))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// True once _website holds a non-empty string; since WebsitePropertyChanged leaves the
        /// field alone on null, a null after a real address still gives true.
        /// </summary>
        public bool HasWebSite
        {
            get { return !string.IsNullOrEmpty(_website); }
        }

        /// <summary>
        /// Stores the new value even when it is null, so HasAbout then reports false; null also
        /// hides the label, while any other value becomes the label text without touching its
        /// visibility here.
        /// </summary>
        private static void AboutTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._aboutText = (string) newValue;

            if (newValue == null)
            {
                ucInfoPanel._aboutLabel.IsVisible = false;
            }
            else
            {
                ucInfoPanel._aboutLabel.Text = newValue.ToString();
            }
        }

        /// <summary>
        /// Stores the address as text, with null replaced by "TO BE ENTERED".
        /// </summary>
        private static void AddressPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._address = newValue != null ? newValue.ToString() : "TO BE ENTERED";
        }

        /// <summary>
        /// Each tap handler awaits the item's fade out and then its fade in, so the launcher opens
        /// only after the visual feedback ends; being async void, it hands no task back to the
        /// gesture recogniser.
        /// </summary>
        private async void CallUsOnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            await _callUsItem.FadeOut(0.2, 200);
            await _callUsItem.FadeIn(200, 400);
            // Example: a _salonNumber of "0123456789" gives "tel:0123456789"; while the field is
            // still null, the concatenation gives just "tel:".
            await Launcher.OpenAsync(new Uri("tel:" + _salonNumber));
        }

        /// <summary>
        /// Stores the email for the Email us tap, with null replaced by "TO BE ENTERED".
        /// </summary>
        private static void EmailAddressPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._emailAddress = newValue != null ? newValue.ToString() : "TO BE ENTERED";
        }

        private async void EmailUsOnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            await _emailUsItem.FadeOut(0.2, 200);
            await _emailUsItem.FadeIn(200, 400);
            // When a null email was received, the stored text is "TO BE ENTERED", and that text is
            // what follows "mailto:".
            await Launcher.OpenAsync(new Uri("mailto:" + _emailAddress));
        }

        private async void FindUsOnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            await _findUsItem.FadeOut(0.2, 200);
            await _findUsItem.FadeIn(200, 400);
            // Spaces are removed from the postcode before it becomes the saddr query value, so
            // "AB1 2CD" is sent as "AB12CD".
            await Launcher.OpenAsync(new Uri("http://maps.google.com/maps?saddr=" + _postcode.Replace(" ", "")));
        }

        /// <summary>
        /// Writes the hours straight into the Friday label; null shows "TO BE ENTERED", any other
        /// value shows its ToString text.
        /// </summary>
        private static void FridayPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._fridayHours.Text = newValue != null ? newValue.ToString() : "TO BE ENTERED";
        }

        /// <summary>
        /// Same pattern for the Monday label in row 1: the value becomes its text, or "TO BE
        /// ENTERED" when null.
        /// </summary>
        private static void MondayPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._mondayHours.Text = newValue != null ? newValue.ToString() : "TO BE ENTERED";
        }

        /// <summary>
        /// The postcode is stored, not shown; it feeds the Find us tap, so a null ends up as
        /// "TOBEENTERED" in the map query once spaces are stripped.
        /// </summary>
        private static void PostcodePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._postcode = newValue != null ? newValue.ToString() : "TO BE ENTERED";
        }

        /// <summary>
        /// Stored for the Call us tap; a null becomes "TO BE ENTERED", so the dialer would get
        /// "tel:TO BE ENTERED".
        /// </summary>
        private static void SalonNumberPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._salonNumber = newValue != null ? newValue.ToString() : "TO BE ENTERED";
        }

        /// <summary>
        /// The Saturday label sits in row 6, the last grid row; null shows "TO BE ENTERED".
        /// </summary>
        private static void SaturdayPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._saturdayHours.Text = newValue != null ? newValue.ToString() : "TO BE ENTERED";
        }

        /// <summary>
        /// The Sunday label sits in row 0, the first grid row; null shows "TO BE ENTERED".
        /// </summary>
        private static void SundayPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._sundayHours.Text = newValue != null ? newValue.ToString() : "TO BE ENTERED";
        }

        /// <summary>
        /// The Thursday label in row 4 gets the value as text, or "TO BE ENTERED" when null.
        /// </summary>
        private static void ThursdayPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._thursdayHours.Text = newValue != null ? newValue.ToString() : "TO BE ENTERED";
        }

        /// <summary>
        /// The Tuesday label in row 2 gets the value as text, or "TO BE ENTERED" when null.
        /// </summary>
        private static void TuesdayPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._tuesdayHours.Text = newValue != null ? newValue.ToString() : "TO BE ENTERED";
        }

        /// <summary>
        /// Same fade sequence as the other taps, but the website address is normalised before it is
        /// launched.
        /// </summary>
        private async void WebsiteOnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            await _websiteItem.FadeOut(0.2, 200);
            await _websiteItem.FadeIn(200, 400);

            var url = _website.ToLower().Replace("http://", "").Replace("https://", "");

            await Launcher.OpenAsync(new Uri("http://" + url));
        }

        /// <summary>
        /// Null hides the website item and keeps the previous _website; any other value is stored
        /// for the tap handler, but the item is not made visible again here.
        /// </summary>
        private static void WebsitePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            if (newValue == null)
            {
                ucInfoPanel._websiteItem.IsVisible = false;
            }
            else
            {
                ucInfoPanel._website = newValue.ToString();
            }
        }

        /// <summary>
        /// The Wednesday label in row 3 gets the value as text, or "TO BE ENTERED" when null.
        /// </summary>
        private static void WednesdayPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var ucInfoPanel = (InfoPanel) bindable;
            ucInfoPanel._wednesdayHours.Text = newValue != null ? newValue.ToString() : "TO BE ENTERED";
        }
    }
}
