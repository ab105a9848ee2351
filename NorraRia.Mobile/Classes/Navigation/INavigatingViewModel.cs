/*
 * Lets a view model receive the navigation service it uses to change pages.
 */
namespace NorraRia.Mobile.Classes.Navigation
{
    public interface INavigatingViewModel
    {
        IViewModelNavigation ViewModelNavigation { get; set; }
    }
}
