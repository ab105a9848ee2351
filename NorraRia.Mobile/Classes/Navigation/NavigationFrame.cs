/*
 * Every push and pop goes to the INavigation of the one NavigationPage. CreatePage builds each
 * page by reflection, and before binding it gives the view model this frame and its page. The
 * PopTo helpers find a target page by type or by a fixed position, remove the pages between it and
 * the top without animation, and then pop the top page.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using NorraRia.Mobile.PageViewModels;
using NorraRia.Mobile.Views.Pages;
using Xamarin.Forms;

namespace NorraRia.Mobile.Classes.Navigation
{
    /// <summary>
    /// Navigates by view models: each is shown on the page whose RegisterViewModel attribute names
    /// its type, inside one NavigationPage.
    /// </summary>
    public class NavigationFrame : IViewModelNavigation
    {
        public NavigationFrame(object rootViewModel)
        {
            Root = new NavigationPage(CreatePage(rootViewModel));
        }

        public NavigationPage Root { get; }

        private INavigation Navigation => Root.Navigation;

        public async Task<object> NorraRiaPopAsync() => await Navigation.PopAsync();

        public async Task<object> PopModalAsync() => await Navigation.PopModalAsync();

        public Task PopToRootAsync() => Navigation.PopToRootAsync();

        public Task PushAsync(object viewModel) => Navigation.PushAsync(CreatePage(viewModel));

        public Task PushModalAsync(object viewModel) => Navigation.PushModalAsync(CreatePage(viewModel));

        /// <summary>
        /// The page is looked up by index, so the stack must hold more than
        /// App.SalonSummaryPagePosition pages or the indexer throws.
        /// </summary>
        public void PopToMainPage() => PopTo(Navigation.NavigationStack[App.SalonSummaryPagePosition]);

        public void PopToDateSelectionPage(int pendingBookingId)
        {
            var page = Navigation.NavigationStack.OfType<DateSelectorPage>().LastOrDefault();
            // The pending booking id is handed over before the pop. With no such page on the
            // stack, page is null and PopTo returns at once.
            page?.SetPendingBookingId(pendingBookingId);
            PopTo(page);
        }

        public void PopToBookingsPage(bool refresh)
        {
            var page = Navigation.NavigationStack.OfType<BookingsPage>().LastOrDefault();
            PopTo(page);
            if (refresh)
            {
                page?.Refresh();
            }
        }

        public void RemoveTimeSelectorFromStack(int pendingBookingId)
        {
            // The matching pages are copied to a list first, because RemovePage changes the stack
            // that is being walked.
            foreach (var page in Navigation.NavigationStack.Where(x => x.BindingContext is SelectTimePageViewModel).ToList())
            {
                Navigation.RemovePage(page);
            }
        }

        /// <summary>
        /// Takes every page above the given one off the stack, the top one last so that it shows.
        /// </summary>
        private void PopTo(Page page)
        {
            var stack = Navigation.NavigationStack;
            var index = stack.ToList().IndexOf(page);
            if (index < 0)
            {
                return;
            }

            // With the stack A, B, C, D, E and the target B at index 1, this removes C and D. A
            // target already on top gives a negative count, and Take then yields nothing.
            foreach (var above in stack.Skip(index + 1).Take(stack.Count - index - 2).ToList())
            {
                Navigation.RemovePage(above);
            }

            if (Navigation.NavigationStack.Count > index + 1)
            {
                Navigation.PopAsync();
            }
        }

        private Page CreatePage(object viewModel)
        {
            // First throws when no type in this assembly registers exactly the view model's type,
            // so a subclass of a registered view model finds no page.
            var pageType = typeof(NavigationFrame).Assembly.GetTypes()
                .First(x => x.GetCustomAttribute<RegisterViewModelAttribute>()?.ViewModelType == viewModel.GetType());
            var page = (Page) Activator.CreateInstance(pageType);

            if (viewModel is INavigatingViewModel navigatingViewModel)
            {
                navigatingViewModel.ViewModelNavigation = this;
            }

            if (viewModel is PageViewModel pageViewModel)
            {
                pageViewModel.Page = page;
            }

            // Binding comes last, so the frame and the page are already set on the view model when
            // the binding context changes.
            page.BindingContext = viewModel;
            return page;
        }
    }
}
