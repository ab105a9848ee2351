/*
 * Renders one notification as a white card with its creation date, bold title and body, followed
 * by action buttons driven by the passed view model. The view model becomes the BindingContext
 * first, and every child inherits it, so the command and visibility bindings resolve against it.
 * HasBeenRead picks the button row: an unread notification gets "Mark as read" and "Delete" side
 * by side, and a read one gets a single "Delete".
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Converters;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.PageViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorraRia.Mobile.Views.Controls
{
	public class AlternativeNotificationView : ContentView
	{
		public AlternativeNotificationView(NotificationViewModel notification)
		{
			// This must come before the labels below, because ViewModel reads BindingContext; if
			// it is unset or null, ViewModel is null and reading CreatedDate throws.
			BindingContext = notification;
			// The label texts are copied from the view model once rather than bound, so later
			// changes to CreatedDate, Title or Body do not show on a card that already exists.
			var createDate = new Label
			{
				FontFamily = FontExtensions.GetMontserratRegularFont(),
				Text = ViewModel.CreatedDate.ToLongDateString(),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = ColourExtensions.LightTextColour,
			};

			var title = new Label
			{
				FontFamily = FontExtensions.GetMontserratRegularFont(),
				Text = ViewModel.Title,
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = ColourExtensions.TextColour
			};

			var message = new Label()
			{
				FontFamily = FontExtensions.GetMontserratRegularFont(),
				Text = ViewModel.Body,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = ColourExtensions.TextColour,
			};

			// The two star columns split the row width equally between the two unread-row buttons,
			// with 5 units between them.
			var buttons = new Grid
			{
				ColumnSpacing = 5,
				RowSpacing = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition {Width = GridLength.Star},
					new ColumnDefinition {Width = GridLength.Star}
				},
				RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition{ Height = new GridLength(10, GridUnitType.Auto)}
				}
			};

			var deleteButton = new Button
			{
				FontFamily = FontExtensions.GetMontserratRegularFont(),
				Text = "Delete",
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				FontAttributes = FontAttributes.Bold,
				BackgroundColor = ColourExtensions.LightTextColour,
				CornerRadius = 5,
				Padding = new Thickness(5,5,5,5),
				HeightRequest = 30,
				BorderColor = Color.White
			};
			deleteButton.SetBinding(Button.CommandProperty, "DeleteCommand");

			// A second Delete button is needed because a view can have only one parent; this copy
			// sits in the read row while deleteButton sits in the grid, and both run
			// DeleteCommand.
			var deleteReadButton = new Button
			{
				FontFamily = FontExtensions.GetMontserratRegularFont(),
				Text = "Delete",
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				FontAttributes = FontAttributes.Bold,
				BackgroundColor = ColourExtensions.LightTextColour,
				CornerRadius = 5,
				Padding = new Thickness(5,5,5,5),
				HeightRequest = 30,
				BorderColor = Color.White
			};
			deleteReadButton.SetBinding(Button.CommandProperty, "DeleteCommand");

			var markAsReadButton = new Button
			{
				FontFamily = FontExtensions.GetMontserratRegularFont(),
				Text = "Mark as read",
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				FontAttributes = FontAttributes.Bold,
				BackgroundColor = ColourExtensions.LightTextColour,
				CornerRadius = 5,
				Padding = new Thickness(5,5,5,5),
				HeightRequest = 30,
				BorderColor = Color.White
			};
			markAsReadButton.SetBinding(Button.CommandProperty, "MarkAsReadCommand");

			buttons.Children.Add(markAsReadButton, 0, 0);
			buttons.Children.Add(deleteButton, 1, 0);

			var buttonsLayoutUnread = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Margin = new Thickness(0, 0, 0, 0),
				Padding = new Thickness(0, 0, 0, 0),
				Children =
				{
					buttons
				},
			};
			var buttonsLayoutRead = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Margin = new Thickness(0, 0, 0, 0),
				Padding = new Thickness(0, 0, 0, 0),
				Children =
				{
					deleteReadButton
				},
			};
			// The inverse converter shows the unread row only while HasBeenRead is false, and the
			// next line shows the read row only while it is true, so one row appears at a time;
			// for example, false shows "Mark as read" and "Delete".
			buttonsLayoutUnread.SetBinding(VisualElement.IsVisibleProperty, nameof(ViewModel.HasBeenRead), BindingMode.Default, new InverseBooleanConverter());
			buttonsLayoutRead.SetBinding(VisualElement.IsVisibleProperty, nameof(ViewModel.HasBeenRead));
			Content = new Frame
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				CornerRadius = 5,
				Padding = new Thickness
				{
					Bottom = 1,
					Left = 1,
					Right = 1,
					Top = 1
				},
				Margin = new Thickness { Bottom = 10 },
				BackgroundColor = Color.White,
				HasShadow = false,
				Content = new StackLayout()
				{
					Padding = new Thickness { Bottom  =10, Left = 10, Right = 10, Top = 10},
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Children = 
			{
				createDate,
				title,
				message,
				buttonsLayoutUnread,
				buttonsLayoutRead,
			},

				}
			};
			// Binds the card's own visibility to the view model's IsVisible, so the view model can
			// hide the whole card without removing it from its parent.
			this.SetBinding(VisualElement.IsVisibleProperty, "IsVisible");
		}

		/// <summary>
		/// Returns null when BindingContext is not a NotificationViewModel.
		/// </summary>
		public NotificationViewModel ViewModel => BindingContext as NotificationViewModel;

		private static void BorderColourPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			((AlternativeBookingView)bindable).ActionButton.BorderColor = (Color)newvalue;
		}
	}
}
