/*
 * Builds a fixed white rounded card with one small label saying there are no notifications; it
 * sets no binding context or bindings, so its text stays as constructed.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Extensions;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
	public class AlternativeNoNotificationsView : ContentView
	{
		public AlternativeNoNotificationsView()
		{
			// The frame and stack settings match the no-bookings card (1-unit frame padding,
			// 10-unit inner padding, 10-unit bottom margin), so a change to one card's look needs
			// copying here to keep the two alike.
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
				Content = new StackLayout
				{
					Padding = new Thickness
					{
						Bottom = 10,
						Left = 10,
						Right = 10,
						Top = 10
					},
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Children =
					{
						new Label
						{
							// StartAndExpand left-aligns the text, while the stack's
							// CenterAndExpand centres it vertically inside the frame.
							FontFamily = FontExtensions.GetMontserratRegularFont(), Text = "Currently, there are no notifications for you.", HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
							TextColor = ColourExtensions.TextColour,
						}
					}
				}
			};
		}
	}
}
