/*
 * Builds the deposit page in code and binds everything to DepositPageViewModel by property name,
 * so the page itself keeps no payment state. IsLoading switches between two states: the spinner
 * while it is true, and the pay button plus the framed web view while it is false. The web view
 * loads the bound Url, and its registered action hands script data to the view model's
 * HandleDepositPaid. Cancel runs ReturnToMainPageCommand, and leaving the page drops one
 * MessagingCenter subscription.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Classes.Controls;
using NorraRia.Mobile.Classes.Navigation;
using NorraRia.Mobile.Core.Converters;
using NorraRia.Mobile.Core.Extensions;
using NorraRia.Mobile.PageViewModels;
using NorraRia.Mobile.Views.Controls;

namespace NorraRia.Mobile.Views.Pages
{
	[RegisterViewModel(typeof(DepositPageViewModel))]
    public class DepositPage : BasePage
    {
	    /// <summary>
	    /// Shows the constructor's default text until the DepositMessage binding supplies a value.
	    /// </summary>
	    public MessageWithFrame Message;
	    
	    public Button PayBtn;

	    public StackLayout WebStackLayout;

	    public HybridWebView WebView;

	    /// <summary>
	    /// Layout, from top to bottom: the message, the spinner and the web frame in a padded
	    /// stack, then the cancel button, all inside a background-coloured frame.
	    /// </summary>
	    public DepositPage()
        {
	        Message = new MessageWithFrame("Your booking requires that a deposit is paid");
	        Message.SetBinding(MessageWithFrame.TextProperty, "DepositMessage");

	        this.SetBinding(Page.TitleProperty, "CountDownPageTitle");
            
	        // GetCancelButton comes from BasePage. Its command is bound right after, so tapping
	        // goes through the view model.
	        var cancelBtn = GetCancelButton(ColourExtensions.Red,"Cancel");
	        cancelBtn.SetBinding(Button.CommandProperty, "ReturnToMainPageCommand");

	        #region ActivityIndicator
            var indicator = new NorraRiaActivityIndicator
	        {
		        HeightRequest = 60,
		        WidthRequest = 60,
		        Margin = new Thickness(0, 0, 0, 0),
		        BackgroundColor = Color.Transparent,
		        Color = ColourExtensions.ActivityIndicatorColor,
		        HorizontalOptions = LayoutOptions.CenterAndExpand,
		        VerticalOptions = LayoutOptions.FillAndExpand
	        };

	        // Visibility and spinning share one flag, so the indicator only takes up space while
	        // it animates.
	        indicator.SetBinding(IsVisibleProperty, "IsLoading");                    
	        indicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");	        
	        #endregion

	        // Created hidden. Once a binding context is set, the inverse IsLoading binding decides
	        // visibility, so this initial false only lasts until then.
	        PayBtn = new Button
	        {
		        FontFamily = FontExtensions.GetMontserratRegularFont(),
		        BackgroundColor = ColourExtensions.Green,
		        TextColor = Color.White,
		        VerticalOptions = LayoutOptions.StartAndExpand,
		        FontAttributes = FontAttributes.Bold,
		        Margin = new Thickness(0,0,0,0),
		        Padding = new Thickness(15, 5, 15, 5),
		        Text = "Confirm",
		        IsVisible = false,
		        WidthRequest = 200,
		        HeightRequest = 50,
		        CornerRadius = 5
	        };
	        PayBtn.SetBinding(Button.CommandProperty, "PayDepositCommand");
	        // InverseBooleanConverter flips the flag, so the button shows only when IsLoading is
	        // false.
	        PayBtn.SetBinding(IsVisibleProperty, new Binding("IsLoading", BindingMode.Default, new InverseBooleanConverter()));

	        // The 500 height request gives the web content room even when the surrounding stack
	        // has little to share.
	        WebView = new HybridWebView
            {
	            HorizontalOptions = LayoutOptions.FillAndExpand,
	            VerticalOptions = LayoutOptions.FillAndExpand,
	            HeightRequest = 500
            };
	        WebView.RegisterAction(data => WebView.InvokeAction(data));
	        WebView.Navigated += OnNavigated;
	        
	        // Visible only while IsWorking is false. Because the binding is TwoWay, changes to the
	        // view's IsVisible are pushed back through the converter to IsWorking.
	        WebView.SetBinding(IsVisibleProperty, new Binding("IsWorking", BindingMode.TwoWay, new InverseBooleanConverter()));
	        WebView.SetBinding(HybridWebView.UrlProperty, "Url");
	        // The lambda reads ViewModel when it runs, not when it is registered, so it uses
	        // whatever BindingContext is current at that moment.
	        WebView.RegisterAction(data => ViewModel.HandleDepositPaid(data));	         

	        var webStackLayout = new StackLayout
	        {
		        HorizontalOptions = LayoutOptions.FillAndExpand, 
		        VerticalOptions = LayoutOptions.FillAndExpand,
		        Children = {WebView}
	        };
	        WebStackLayout = webStackLayout;

	        var webFrame = new Frame
	        {
		        CornerRadius = 5,
		        BackgroundColor = Color.White,
		        HasShadow = false,
		        HorizontalOptions = LayoutOptions.FillAndExpand,
		        VerticalOptions = LayoutOptions.FillAndExpand,
		        Margin = new Thickness(0, 10, 0, 0),
		        Padding = new Thickness(10, 10, 10, 10),
		        Content = WebStackLayout
	        };
	        // This is hidden during loading on top of the web view's own IsWorking binding, so web
	        // content shows only when both flags are false.
	        webFrame.SetBinding(IsVisibleProperty, new Binding("IsLoading", BindingMode.Default, new InverseBooleanConverter()));	        

	        var innerStackLayout = new StackLayout
	        {
		        Spacing = 0,
		        Padding = new Thickness(0, 0, 0, 0),
		        Margin = new Thickness(0, 0, 0, 20),
		        HorizontalOptions = LayoutOptions.FillAndExpand,
		        VerticalOptions = LayoutOptions.FillAndExpand,
		        Children =
		        {
				    new StackLayout
				    {
					    HorizontalOptions = LayoutOptions.FillAndExpand,
					    Margin = new Thickness(15, 15, 15, 15),
					    Spacing = 0,
					    Children =
					    {	                        
						    Message,
						    indicator,
						    webFrame
					    }
				    },	
					cancelBtn
		        }
	        };
	        
	        var frame = new Frame
	        {
		        BackgroundColor = ColourExtensions.Background,
		        Margin = new Thickness(0, 0, 0, 20),
		        HasShadow = false,
		        Padding = new Thickness(0, 0, 0, 0),
		        Content = innerStackLayout
	        };

	        Content = frame;            
        }

	    private void OnNavigated(object sender, WebNavigatedEventArgs e)
	    {
	    }

        /// <summary>
        /// Null whenever BindingContext is not a DepositPageViewModel; callers reach it through the
        /// registered action.
        /// </summary>
        private DepositPageViewModel ViewModel => BindingContext as DepositPageViewModel;

	    private void PayDepositCommand()
	    {
	    }

	    protected override void OnBindingContextChanged()
	    {
		    base.OnBindingContextChanged();
	    }

	    protected override void OnDisappearing()
	    {
		    base.OnDisappearing();
		    // Removes this page's subscription for object senders with string payloads under that
		    // message key when the page leaves the screen.
		    MessagingCenter.Unsubscribe<object, string>(this, "InvodeJSFunction");
	    }

    }
}
