/*
 * Builds a white card with a dark gray border whose single large, bold, centred label shows the
 * given salon's name and town.
 */
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorraRia.Mobile.Views.Controls
{
	public class AlternativeSalonView : ContentView
	{
		public AlternativeSalonView(Salon salon)
		{
			// The label below reads the salon's fields directly instead of binding to this
			// context, so its text is fixed at construction.
			BindingContext = salon;
			var view = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Margin = new Thickness(15,0,15,0),
				Padding = new Thickness(10,10,10,10),
				Children =
				{
					new Label
					{
						// For example, SalonName "Studio" and Town "Harbour" give "Studio -
						// Harbour"; a null salon throws here.
						FontFamily = FontExtensions.GetMontserratRegularFont(), Text =  salon.SalonName + " - " + salon.Town , HorizontalOptions = LayoutOptions.CenterAndExpand,FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),FontAttributes = FontAttributes.Bold,
						TextColor = ColourExtensions.TextColour
						
					}
				}
			};

			// Unlike the other cards, this frame draws a border and uses a 15-unit top margin
			// instead of a 10-unit bottom margin.
			Content = new Frame
			{
				Margin = new Thickness(0,15,0,0),
				Padding = new Thickness(1,1,1,1),
				CornerRadius = 5,
				BackgroundColor = Color.White,
				BorderColor = Color.DarkGray,
				HasShadow = false,
				Content = view
			};
		}

		private Salon ViewModel => BindingContext as Salon;
	}
}
