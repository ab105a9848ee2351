/*
 * Code-behind for a page whose layout is defined in XAML; the constructor builds that layout
 * through InitializeComponent.
 */
namespace NorraRia.Mobile
{
    using System.ComponentModel;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [DesignTimeVisible(false)]
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            this.InitializeComponent();
        }
    }
}
