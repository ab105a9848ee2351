/*
 * Navigation driven by view model objects rather than pages: push and pop, normal or modal, plus
 * jumps back to the main, date selection and bookings pages.
 */
using System.Threading.Tasks;

namespace NorraRia.Mobile.Classes.Navigation
{
    public interface IViewModelNavigation
    {
        Task<object> NorraRiaPopAsync();
        Task<object> PopModalAsync();
        Task PopToRootAsync();
        Task PushAsync(object viewModel);

        Task PushModalAsync(object viewModel);
        
        void PopToMainPage();

        void PopToDateSelectionPage(int pendingBookingId);

        void PopToBookingsPage(bool refresh);

        void RemoveTimeSelectorFromStack(int pendingBookingId);
    }
}
