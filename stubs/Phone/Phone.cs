// Part of the phone stand-in: it starts the real App the way a phone's platform does, acts as the
// renderer (page appearing and disappearing, alerts), shows the current page as text and takes
// typed touches.
using System.Text;
using System.Text.RegularExpressions;
using NorraRia.Mobile;
using NorraRia.Mobile.Classes;
using NorraRia.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace NorraRia.Phone
{
    public class Phone
    {
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(400);
        private readonly MainQueue _queue;
        private readonly List<object> _touchables = new List<object>();
        private Page _current;

        private Phone(MainQueue queue) => _queue = queue;

        public App App { get; private set; }

        public List<string> Alerts { get; } = new List<string>();

        /// <summary>
        /// Sets Xamarin.Forms going on this thread, which becomes the main thread, and starts the app.
        /// </summary>
        public static Phone Start()
        {
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
            var queue = new MainQueue();
            SynchronizationContext.SetSynchronizationContext(queue);
            Device.PlatformServices = new PhonePlatformServices(queue);
            Device.Info = new PhoneDeviceInfo();
            Ticker.SetDefault(null);
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();

            var phone = new Phone(queue);
            MessagingCenter.Unsubscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Phone), Page.AlertSignalName, (page, alert) =>
            {
                var text = $"[alert] {alert.Title}: {alert.Message}";
                phone.Alerts.Add(text);
                Console.WriteLine(text);
                // Each alert is answered at once and nothing is shown. An alert with an accept
                // button gets true, as if that button were pressed, and one with only a cancel
                // button gets false, whereas on a device DisplayAlert waits for the user's choice.
                alert.SetResult(alert.Accept != null);
            });
            phone.App = new App();
            phone.Settle();
            return phone;
        }

        /// <summary>
        /// Carries out one typed touch and returns the screen once the app has settled.
        /// </summary>
        public string Do(string command)
        {
            var match = Regex.Match(command.Trim(), @"^(\S+)\s*(.*)$");
            var verb = match.Groups[1].Value;
            var rest = match.Groups[2].Value;
            _queue.Enqueue(() => Touch(verb, rest));
            if (verb == "wait")
                _queue.RunFor(TimeSpan.FromSeconds(2), Follow);
            Settle();
            return Screen();
        }

        public void Settle()
        {
            Follow();
            _queue.Drain(Quiet, Follow);
        }

        private void Touch(string verb, string rest)
        {
            var args = rest.Split(' ', 2);
            switch (verb)
            {
                case "tap":
                    Tap(Find(rest));
                    break;
                case "type":
                    // The text is set in one step, so TextChanged fires once with the whole string
                    // rather than once per keystroke as typing does. Completed is never raised.
                    if (Find(args[0]) is InputView input)
                        input.Text = args.Length > 1 ? args[1] : "";
                    break;
                case "pick":
                    if (Find(args[0]) is Picker picker)
                        picker.SelectedIndex = int.Parse(args[1]);
                    break;
                case "back":
                    // The returned flag is ignored. When no page handles back, the app stays as it
                    // is, where Android would close the activity.
                    App.MainPage.SendBackButtonPressed();
                    break;
                case "web":
                    if (Find(rest) is HybridWebView webView)
                        Web(webView);
                    break;
                case "push":
                    var parts = rest.Split('|');
                    App.NotificationReceived(new NotificationInfo { Title = parts[0], Message = parts[1], CustomerId = int.Parse(parts[2]) });
                    break;
                case "sync":
                    App.RefreshNotifications(int.Parse(rest));
                    break;
                case "token":
                    App.PushRegistration(rest);
                    break;
                case "wait":
                    break;
                default:
                    Console.WriteLine($"? {verb}");
                    break;
            }
        }

        private object Find(string key)
        {
            if (int.TryParse(key, out var number))
                return number > 0 && number <= _touchables.Count ? _touchables[number - 1] : null;
            return _touchables.FirstOrDefault(x => Name(x) == key) ?? _touchables.FirstOrDefault(x => Name(x)?.StartsWith(key) == true);
        }

        private static void Tap(object touchable)
        {
            switch (touchable)
            {
                case Button button when button.IsEnabled:
                    ((IButtonController) button).SendClicked();
                    break;
                case ToolbarItem item:
                    ((IMenuItemController) item).Activate();
                    break;
                case View view:
                    foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(view);
                    break;
            }
        }

        /// <summary>
        /// The web view loads its page and hands the app what the page's script passes to
        /// invokeCSharpAction, as the renderer's script bridge does.
        /// </summary>
        private void Web(HybridWebView webView)
        {
            var html = new HttpClient().GetStringAsync(webView.Url).Result;
            foreach (Match call in Regex.Matches(html, @"invokeCSharpAction\('(.*?)'\)"))
                webView.InvokeAction(call.Groups[1].Value);
        }

        /// <summary>
        /// What a renderer does when the current page changes: the new one appears and can show
        /// alerts, the one that it covers or replaces disappears.
        /// </summary>
        private void Follow()
        {
            for (var page = CurrentPage(); page != _current; page = CurrentPage())
            {
                var previous = _current;
                _current = page;
                App.MainPage.IsPlatformEnabled = true;
                if (page != null)
                    page.IsPlatformEnabled = true;
                ((IPageController) previous)?.SendDisappearing();
                if (previous == null)
                    ((IPageController) App.MainPage).SendAppearing();
                ((IPageController) page)?.SendAppearing();
            }
        }

        private Page CurrentPage()
        {
            Page page = App.MainPage;
            if (page == null)
                return null;
            if (page.Navigation.ModalStack.Count > 0)
                page = page.Navigation.ModalStack.Last();
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            return page;
        }

        /// <summary>
        /// The current page as text: its title, then its visible elements in order, with a number
        /// beside each that can be touched.
        /// </summary>
        public string Screen()
        {
            _touchables.Clear();
            var text = new StringBuilder();
            var page = CurrentPage();
            text.AppendLine($"==== {page?.Title} ====");
            if (page is ContentPage contentPage)
                Write(contentPage.Content, text);
            foreach (var item in page?.ToolbarItems ?? new List<ToolbarItem>())
                text.AppendLine($"[{Number(item)}] toolbar: {item.Text}{(item.IsEnabled ? "" : " disabled")}");
            return text.ToString();
        }

        private int Number(object touchable)
        {
            _touchables.Add(touchable);
            return _touchables.Count;
        }

        private void Write(Element element, StringBuilder text)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            if (element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any())
                text.AppendLine($"[{Number(view)}] tap: {Name(view)}");

            switch (element)
            {
                case Button button:
                    text.AppendLine($"[{Number(button)}] ({Icons(button.Text)}){(button.IsEnabled ? "" : " disabled")}");
                    return;
                case Entry entry:
                    text.AppendLine($"[{Number(entry)}] <{entry.Placeholder}>: {entry.Text}{(entry.IsEnabled ? "" : " disabled")}");
                    return;
                case Editor editor:
                    text.AppendLine($"[{Number(editor)}] <{editor.Placeholder}>: {editor.Text}");
                    return;
                case Picker picker:
                    var items = picker.ItemsSource?.Cast<object>().Select(x => picker.ItemDisplayBinding == null ? x?.ToString() : Display(picker, x)).ToList() ?? picker.Items.ToList();
                    var selected = picker.SelectedIndex >= 0 && picker.SelectedIndex < items.Count ? items[picker.SelectedIndex] : "-";
                    text.AppendLine($"[{Number(picker)}] <{picker.Title}>: {selected} of {string.Join(", ", items.Select((x, i) => $"{i}={x}"))}");
                    return;
                case HybridWebView webView:
                    text.AppendLine($"[{Number(webView)}] web: {webView.Url}");
                    return;
                case Label label:
                    var labelText = label.FormattedText?.ToString() ?? label.Text;
                    if (!string.IsNullOrWhiteSpace(labelText))
                        text.AppendLine(Icons(labelText.Trim()));
                    return;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        text.AppendLine("(loading)");
                    return;
            }

            var children = ((IElementController) element).LogicalChildren;
            IEnumerable<Element> ordered = element is Grid
                ? children.OfType<View>().OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn)
                : children;
            foreach (var child in ordered.ToList())
                Write(child, text);
        }

        private static string Icons(string text) => text == null ? null : Regex.Replace(text, @"[\uE000-\uF8FF]", x => $"[icon {(int) x.Value[0]:x}]");

        private static string Display(Picker picker, object item)
        {
            var path = (picker.ItemDisplayBinding as Binding)?.Path;
            return path == null ? item?.ToString() : item?.GetType().GetProperty(path)?.GetValue(item)?.ToString();
        }

        /// <summary>
        /// A touchable's name: a button's or toolbar item's text, an entry's placeholder, a tapped
        /// view's first label.
        /// </summary>
        private static string Name(object touchable) => touchable switch
        {
            Button button => button.Text,
            ToolbarItem item => item.Text,
            Entry entry => entry.Placeholder,
            Picker picker => picker.Title,
            Label label => label.FormattedText?.ToString() ?? label.Text,
            Element element => ((IElementController) element).LogicalChildren
                .Where(x => !(x is VisualElement visual) || visual.IsVisible)
                .Select(Name).FirstOrDefault(x => x?.Any(char.IsLetterOrDigit) == true),
            _ => null
        };
    }
}
