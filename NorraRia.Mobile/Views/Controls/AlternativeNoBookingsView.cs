/*
 * Builds a fixed white rounded card holding one small label that tells the user they have no
 * bookings; nothing is bound, so the text never changes after construction.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Extensions;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Controls
{
	public class AlternativeNoBookingsView : ContentView
	{
		public AlternativeNoBookingsView()
		{
			// The frame's 1-unit padding plus the stack's 10-unit padding insets the text 11 units
			// from the card edge, and the 10-unit bottom margin keeps space below the card.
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
					Padding = new Thickness { Bottom = 10, Left = 10, Right = 10, Top = 10 },
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand,
					Children = 
				    {
					    new Label
					    {
						    // Font and colour come from the shared extension helpers used by every
						    // card here, so changing those helpers restyles this message along
						    // with them.
						    FontFamily = FontExtensions.GetMontserratRegularFont(),
						    Text = "Currently, you do not have any bookings.", HorizontalOptions = LayoutOptions.StartAndExpand, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
						    TextColor = ColourExtensions.TextColour,
					    }
				    },

				}
			};
		}
	}
}
