/*
 * Builds a tappable card for one ServiceViewModel, with the service name, a selected or unselected
 * icon, the service times and price, and an online description. Every label is bound to the view
 * model, so the card follows its values after it is built. If the service has follow-on services,
 * the card also holds a follow-on message and a nested AlternativeServiceView for each follow-on
 * service, so the layout repeats for every level the model provides. A tap anywhere on the card
 * flips the view model's Selected flag. The visibility bindings on the icons, the follow-on
 * message label and the follow-on frames then respond to that flag.
 */
using System;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Converters;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
    /// <summary>
    /// Content is built once, in the constructor. Later changes to the view model update the bound
    /// properties but never change which child views exist.
    /// </summary>
    public class AlternativeServiceView : ContentView
    {
        /// <summary>
        /// Written only by BorderColourPropertyChanged, so it holds the last value given to
        /// BorderColourProperty. Assigning it directly does not go through the bindable property.
        /// </summary>
        public Color BorderColour;

        /// <summary>
        /// All construction is inside a try block. If any step throws, the exception is written to
        /// the console and the view keeps whatever Content it had, which is none when the throw
        /// happens before Content is assigned.
        /// </summary>
        public AlternativeServiceView(ServiceViewModel serviceViewModel)
        {
            try
            {
                // This must come first, because ViewModel below is just a cast of BindingContext.
                // If serviceViewModel is null, ViewModel is null and the first ViewModel read
                // throws, which the catch then logs.
                BindingContext = serviceViewModel;

                var serviceName = new Label
                {
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = ColourExtensions.TextColour
                };
                serviceName.SetBinding(Label.TextProperty, "ServiceName");


                // The first column takes the remaining width for the name, and the second is fixed
                // at 30 units. Both icons go into that second cell at the same spot, and their
                // visibility decides which one shows.
                var iconLayout = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,

                    ColumnSpacing = 0,
                    RowSpacing = 0,

                    ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = new GridLength(30, GridUnitType.Absolute)}
                    },
                    RowDefinitions =
                    {
                        new RowDefinition {Height = new GridLength(15, GridUnitType.Auto)},
                    }
                };

                //Icons
                var iconSelected = new FontAwesomeIcon("\uF058")
                {
                    FontSize = 17,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    TextColor = ColourExtensions.Green
                };
                // The context is already set, so this binding replaces the Green set in the
                // initializer with the view model's SelectedIconColor.
                iconSelected.SetBinding(Label.TextColorProperty, "SelectedIconColor");

                var iconUnselected = new FontAwesomeIcon("\uF111")
                {
                    FontSize = 17,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    TextColor = ColourExtensions.UnselectedColour
                };

                // Both icons read Selected, the second through InverseBooleanConverter, so
                // toggling Selected swaps which icon is visible in the shared cell.
                iconSelected.SetBinding(IsVisibleProperty, "Selected");
                iconUnselected.SetBinding(IsVisibleProperty, "Selected", converter: new InverseBooleanConverter());

                iconLayout.Children.Add(serviceName, 0, 0);
                iconLayout.Children.Add(iconSelected, 1, 0);
                // Same row and column as iconSelected, so the two icons overlap rather than sit
                // side by side.
                iconLayout.Children.Add(iconUnselected, 1, 0);

                // The Text set here is replaced straight away by the binding below on the same
                // property.
                var lblFollowOnMessage = new Label
                {
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    Text = ViewModel.FollowOnServiceMessage,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White
                };
                lblFollowOnMessage.SetBinding(Label.TextProperty, "FollowOnServiceMessage");
                // This label is visible only while Selected is true. In the follow-on branch its
                // frame also needs ShowFollowOnServiceMessage, so the message shows only when both
                // are true. In the other branch the label is never added to the layout.
                lblFollowOnMessage.SetBinding(IsVisibleProperty, "Selected");

                // Two equal star columns split the row in half, with the times on the left and the
                // price on the right.
                var pricingLayout = new Grid()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,

                    ColumnSpacing = 0,
                    RowSpacing = 0,

                    ColumnDefinitions =
                    {
                        new ColumnDefinition {Width = GridLength.Star},
                        new ColumnDefinition {Width = GridLength.Star}
                    },
                    RowDefinitions =
                    {
                        new RowDefinition {Height = new GridLength(15, GridUnitType.Auto)},
                    }
                };

                var lblServiceTimes = new Label
                {
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    Text = ViewModel.ServiceTimes,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    TextColor = ColourExtensions.LightTextColour
                };
                lblServiceTimes.SetBinding(Label.TextProperty, "ServiceTimes");

                var lblThePrice = new Label
                {
                    FontFamily = FontExtensions.GetMontserratRegularFont(),
                    Text = ViewModel.ThePrice,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    TextColor = ColourExtensions.LightTextColour
                };
                lblThePrice.SetBinding(Label.TextProperty, "ThePrice");
                // The price label is hidden unless the view model's ShowPrices is true. The times
                // label has no such binding.
                lblThePrice.SetBinding(IsVisibleProperty, "ShowPrices");

                pricingLayout.Children.Add(lblServiceTimes, 0, 0);
                pricingLayout.Children.Add(lblThePrice, 1, 0);

                // Read once here. The choice between the follow-on layout and the plain layout is
                // fixed for the life of this view.
                if (ViewModel.Service.HasFollowOnServices)
                {
                    var lblOnlineDescription = new Label
                    {
                        FontFamily = FontExtensions.GetMontserratRegularFont(),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        TextColor = ColourExtensions.LightTextColour
                    };
                    lblOnlineDescription.SetBinding(Label.TextProperty, "ServiceOnlineDescription");

                    var followOnMessageFrame = new Frame
                    {
                        CornerRadius = 3,
                        HasShadow = false,
                        BackgroundColor = ColourExtensions.Amber,
                        Padding = new Thickness(6, 3, 6, 3),
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,

                        Content = lblFollowOnMessage
                    };
                    followOnMessageFrame.SetBinding(IsVisibleProperty, "ShowFollowOnServiceMessage");

                    var followOnServicesStack = new StackLayout
                    {
                        Padding = new Thickness(10, 10, 10, 10),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };
                    // Each follow-on service builds another AlternativeServiceView, which can
                    // again hold its own follow-on services. The depth of nesting therefore
                    // matches the depth of the model.
                    foreach (var followOnService in ViewModel.FollowOnServices)
                    {
                        // A null entry is only logged and is still passed on. The nested
                        // constructor then throws on its first ViewModel read, logs that in its
                        // own catch, and an empty nested view is added.
                        if (followOnService == null)
                            Console.WriteLine("Follow on service is null");
                        followOnServicesStack.Children.Add(new AlternativeServiceView(followOnService));
                    }

                    // The nested cards sit on the Background colour with a 1-unit padding. The
                    // whole group is shown only while ShouldShowFollowOnServices is true.
                    var servicesFrame = new Frame
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        CornerRadius = 5,
                        Padding = new Thickness(1, 1, 1, 1),
                        Margin = new Thickness(0, 0, 0, 0),
                        BackgroundColor = ColourExtensions.Background,
                        HasShadow = false,

                        Content = followOnServicesStack
                    };
                    servicesFrame.SetBinding(IsVisibleProperty, "ShouldShowFollowOnServices");

                    // The children stack top to bottom in the order of the Children list below:
                    // the name row, the times and price row, the description, the follow-on
                    // message, and then the nested services.
                    var onlineDescriptionFrame = new Frame
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        CornerRadius = 5,
                        Padding = new Thickness(1, 1, 1, 1),
                        Margin = new Thickness(0, 0, 0, 0),
                        BackgroundColor = Color.White,
                        HasShadow = false,

                        Content = new StackLayout
                        {
                            Padding = new Thickness(10, 10, 10, 10),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,

                            Children = {iconLayout, pricingLayout, lblOnlineDescription, followOnMessageFrame, servicesFrame}
                        }
                    };

                    // The border colour is bound to the view model's Color property, not to this
                    // control's BorderColourProperty.
                    onlineDescriptionFrame.SetBinding(Frame.BorderColorProperty, "Color");

                    // The recognizer sits on the outer frame, so a tap anywhere on the card,
                    // including padding and labels, runs the toggle.
                    var onlineDescriptionTap = new TapGestureRecognizer();
                    onlineDescriptionTap.Tapped += ServiceOnTapGestureRecognizerTapped;
                    onlineDescriptionFrame.GestureRecognizers.Add(onlineDescriptionTap);

                    Content = onlineDescriptionFrame;
                }

                else
                {
                    // This is the same card without the follow-on message and without nested
                    // services. It keeps the same bindings, border and tap behaviour.
                    var lblOnlineDescription = new Label
                    {
                        FontFamily = FontExtensions.GetMontserratRegularFont(),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                        TextColor = ColourExtensions.LightTextColour
                    };
                    lblOnlineDescription.SetBinding(Label.TextProperty, "ServiceOnlineDescription");

                    var onlineDescriptionFrame = new Frame
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        CornerRadius = 5,
                        Padding = new Thickness(1, 1, 1, 1),
                        Margin = new Thickness(0, 0, 0, 0),
                        BackgroundColor = Color.White,
                        HasShadow = false,

                        Content = new StackLayout
                        {
                            Padding = new Thickness(10, 10, 10, 10),
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,

                            Children = {iconLayout, pricingLayout, lblOnlineDescription}
                        }
                    };

                    onlineDescriptionFrame.SetBinding(Frame.BorderColorProperty, "Color");

                    var onlineDescriptionTap = new TapGestureRecognizer();
                    onlineDescriptionTap.Tapped += ServiceOnTapGestureRecognizerTapped;
                    onlineDescriptionFrame.GestureRecognizers.Add(onlineDescriptionTap);

                    Content = onlineDescriptionFrame;
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.ToString());
            }
        }

        /// <summary>
        /// The value is null whenever BindingContext is null or is not a ServiceViewModel. Any
        /// member access through it then throws.
        /// </summary>
        private ServiceViewModel ViewModel => BindingContext as ServiceViewModel;

        private void ServiceOnTapGestureRecognizerTapped(object sender, EventArgs e)
        {
            // Flipping Selected is the whole effect of a tap. The icon pair and the follow-on
            // message label change through their bindings on Selected.
            ViewModel.Selected = !ViewModel.Selected;
        }
        /// <summary>
        /// The default is LightTextColour and the binding mode is two-way. Each change is passed to
        /// BorderColourPropertyChanged, which copies the value into the BorderColour field.
        /// </summary>
        public static readonly BindableProperty BorderColourProperty =
            BindableProperty.Create("BorderColour", typeof(Color), typeof(AlternativeServiceView),
                ColourExtensions.LightTextColour, defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: BorderColourPropertyChanged);

        /// <summary>
        /// The new value is cast to Color and stored in the public field, which keeps the field in
        /// step with the bindable property.
        /// </summary>
        private static void BorderColourPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            ((AlternativeServiceView)bindable).BorderColour = (Color)newvalue;
        }
    }
}
