/*
 * Shows a spinner until the page appears. If the bound view model has at least one salon, the
 * spinner is replaced with a vertical list of salon views, and tapping one passes that salon to
 * the view model's HandleItemSelected.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Classes.Controls;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Core.Converters;
using NorraRia.Mobile.Model;
using NorraRia.Mobile.PageViewModels;
using NorraRia.Mobile.Views.Controls;
using Xamarin.Forms;

namespace NorraRia.Mobile.Views.Pages
{
	[RegisterViewModel(typeof(SalonSelectionViewModel))]
	public class SalonSelectionPage : BasePage
	{
		public SalonSelectionPage()
		{
			// This spinner stays on screen whenever OnAppearing returns early.
			Content = new NorraRiaActivityIndicator();
		}

		SalonSelectionViewModel ViewModel => BindingContext as SalonSelectionViewModel;

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// If there is no view model or the Salons list is empty, nothing is built and the
			// constructor's spinner remains.
			if (ViewModel == null || ViewModel.Salons.Count <= 0) return;

			var stackLayout = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Spacing = 0,
					Margin = new Thickness(15, 15, 15, 0),
					Padding = new Thickness(10, 10, 10, 10)
				};

			foreach (var salon in ViewModel.Salons)
			{
				var salonView = new AlternativeSalonView(salon);
				var tapGestureRecognizer = new TapGestureRecognizer();
				// The lambda captures the foreach variable, which C# 5 and later create fresh on
				// each iteration, so each tap reports its own salon.
				tapGestureRecognizer.Tapped += (s, e) => ViewModel.HandleItemSelected(salon);
				salonView.GestureRecognizers.Add(tapGestureRecognizer);
				stackLayout.Children.Add(salonView);
			}

			// The list is rebuilt on every appearance, so it reflects Salons as they are at that
			// moment.
			Content = stackLayout;
		}

		protected override void OnDisappearing()
		{
		}
	}
}
